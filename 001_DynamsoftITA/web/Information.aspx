<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.SmtpServerInfo" AutoEventWireup="false" ValidateRequest="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" />
<h3><asp:Label id="lblPageTitle" runat="server">Information</asp:Label></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<p><asp:Label id="Label1" runat="server" /><asp:Label id="lblInfo" runat="server" /></p>
<asp:LinkButton id="btnYes" runat="server">OK</asp:LinkButton>
</form>
</body>
</html>

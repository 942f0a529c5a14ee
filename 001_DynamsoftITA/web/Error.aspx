<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Error" AutoEventWireup="false" ValidateRequest="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<% if (!isHomePage) { %><ita:PageHeader id="ucPageHeader" runat="server" /><% } %>
<h3>Error</h3>
<p><asp:Label id="lblErrMessage" runat="server" ForeColor="Red" /></p>
<asp:LinkButton id="btnReturn" runat="server">Return</asp:LinkButton>
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueDelete" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3>Delete Issue</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<p><asp:Label id="lblComfirm" runat="server" /></p>
<p><asp:Label id="lblWarning" runat="server" /></p>
<p><asp:LinkButton id="btnYes" runat="server">Yes</asp:LinkButton> <asp:LinkButton id="btnNo" runat="server">No</asp:LinkButton></p>
</form>
</body>
</html>

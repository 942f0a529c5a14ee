<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.PermissionError" AutoEventWireup="false" ValidateRequest="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<% if (!isHomePage) { %><ita:PageHeader id="ucPageHeader" runat="server" /><% } %>
<h3>Permission error</h3>
<p><asp:Label id="lblErrMessage" runat="server" ForeColor="Red" /></p>
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.LinkIssueInfo" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head>
<ita:HtmlHead id="ucHtmlHead" runat="server" />
</head>
<body>
<form id="frmLinkedIssueInfo" runat="server">
<table width="100%" border="0" cellpadding="2" cellspacing="0">
	<tr><td><asp:Label id="IssueId" runat="server"></asp:Label></td></tr>
	<tr><td><asp:Label id="lblErrMessage" runat="server"></asp:Label></td></tr>
	<tr><td><div id="divNarrowContent" runat="server"></div></td></tr>
</table>
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueEdit" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head>
<ita:HtmlHead id="ucHtmlHead" runat="server" />
<script type="text/javascript" src="../js/IssueForm.js"></script>
</head>
<body onload="_ITA_Function_OnInit();">
<form id="frmIssueEdit" runat="server">
<table width="100%" border="0" cellpadding="2" cellspacing="0">
	<tr><td><asp:Label id="IssueId" runat="server"></asp:Label></td></tr>
	<tr><td><asp:Label id="lblErrMessage" runat="server"></asp:Label></td></tr>
	<tr><td><div id="tblNarrowContent" runat="server"></div></td></tr>
</table>
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueCreate" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head>
<ita:HtmlHead id="ucHtmlHead" runat="server" />
<script type="text/javascript" src="../js/IssueForm.js"></script>
</head>
<body onload="_ITA_Function_OnInit();">
<form id="frmIssueCreate" runat="server">
<table width="100%" border="0" cellpadding="2" cellspacing="0">
	<tr><td><asp:Label id="lblCreateTitle" runat="server"></asp:Label></td></tr>
	<tr><td><asp:Label id="lblErrMessage" runat="server"></asp:Label></td></tr>
	<tr><td><div id="tblNarrowContent" runat="server"></div></td></tr>
</table>
</form>
<script type="text/javascript">
// Opened from the tree: the type becomes the user's last issue type and the project the current
// one, and the create-issue menu is reloaded to show it.
if ("<%=JsIsRefreshMenu%>" == "true")
{
	_ITA_Function_AjaxPOST("../UserControls/AjaxFunctions.aspx",
		"ITA_AjaxMethod=SetLastIssueTypeAndCurrentProject&ProjectId=<%=JsProjectId%>&IssueTypeId=<%=JsIssueTypeId%>",
		function(objRequest, arySubmit, isSuccess)
		{
			try { if (isSuccess) top.HomeRightFrame.HomeCreateIssueNavFrame.location.reload(); } catch (e) {}
		}, []);
}
</script>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.CreateIssueBar" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head>
<ita:HtmlHead id="ucHtmlHead" runat="server" />
</head>
<body>
<form id="frmCreateIssueBar" runat="server">
<table width="100%" border="0" cellpadding="2" cellspacing="0">
	<tr><td><asp:Label id="lblPageTitle" runat="server"></asp:Label></td></tr>
	<tr><td><asp:Label id="lblErrMessage" runat="server"></asp:Label></td></tr>
	<tr><td><asp:Label id="lblQuickGuideContent" runat="server"></asp:Label></td></tr>
	<tr><td><%=strNavText%></td></tr>
</table>
</form>
<script type="text/javascript">
// The project shown here becomes the user's current project, and the create-issue menu is
// reloaded to show its issue types.
(function()
{
	var objRequest = new XMLHttpRequest();
	objRequest.open("POST", "../UserControls/AjaxFunctions.aspx", true);
	objRequest.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
	objRequest.onreadystatechange = function()
	{
		if (objRequest.readyState == 4 && objRequest.status == 200)
		{
			try { top.HomeRightFrame.HomeCreateIssueNavFrame.location.reload(); } catch (e) {}
		}
	};
	objRequest.send("ITA_AjaxMethod=SetCurrentProject&ProjectId=<%=JsProjectId%>");
})();
</script>
</body>
</html>

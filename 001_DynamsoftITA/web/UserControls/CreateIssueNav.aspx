<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.UserControls.CreateIssueNav" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="IssueMenu" Src="~/IssueMenu.ascx" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>Create issue</title></head>
<body style="margin:2px">
<form id="Form1" method="post" runat="server">
<ita:IssueMenu id="IssueMenu1" runat="server" />
</form>
</body>
</html>

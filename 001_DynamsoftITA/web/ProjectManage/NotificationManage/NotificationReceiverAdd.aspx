<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.NotificationReceiverAdd" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<%@ Register TagPrefix="ita" TagName="AdminMenu" Src="~/AdminMenu.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageFooter" Src="~/PageFooter.ascx" %>
<%@ Register TagPrefix="ita" TagName="TreeView" Src="~/TreeView.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" />
<ita:AdminMenu id="ucAdminMenu" runat="server" />
<table border="0" cellpadding="4" cellspacing="0" width="100%"><tr>
<td valign="top" width="220"><ita:TreeView id="tvwProject" runat="server" /></td>
<td valign="top">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td valign="top">Events:</td><td><asp:ListBox id="lstEvents" runat="server" SelectionMode="Multiple" Rows="6" /></td></tr>
<tr><td>User:</td><td><asp:DropDownList id="ddlUsers" runat="server" /></td></tr>
<tr><td>Group:</td><td><asp:DropDownList id="ddlGroups" runat="server" /></td></tr>
<tr><td>Role:</td><td><input type="checkbox" id="ckCreator" runat="server" /> Creator <input type="checkbox" id="ckAssignee" runat="server" /> Assignee</td></tr>
<tr><td>E-mail address:</td><td><input type="text" id="txtEmailAddress" runat="server" /> <asp:Label id="lblErrEmail" runat="server" ForeColor="Red" /></td></tr>
<tr><td></td><td><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton></td></tr>
</table>
</td></tr></table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

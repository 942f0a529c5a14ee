<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldRuleDefault" AutoEventWireup="false" %>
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
<asp:Label id="lblMessage" runat="server" />
<p>The field's default value:</p>
<table border="0" cellpadding="2" cellspacing="0">
<tr id="tdValue" runat="server"><td><asp:RadioButton id="radValue" runat="server" GroupName="DefaultFrom" Text="Value" /></td>
<td><asp:TextBox id="txtValue" runat="server" Width="200" /><asp:DropDownList id="ddlValue" runat="server" /></td></tr>
<tr id="tdClock" runat="server"><td colspan="2"><asp:RadioButton id="radClock" runat="server" GroupName="DefaultFrom" Text="Clock" /></td></tr>
<tr id="tdCurrentUser" runat="server"><td colspan="2"><asp:RadioButton id="radCurrentUser" runat="server" GroupName="DefaultFrom" Text="Current user" /></td></tr>
</table>
<p><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton></p>
</td></tr></table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldRuleAllowedValues" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<%@ Register TagPrefix="ita" TagName="AdminMenu" Src="~/AdminMenu.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageFooter" Src="~/PageFooter.ascx" %>
<%@ Register TagPrefix="ita" TagName="TreeView" Src="~/TreeView.ascx" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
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
<table border="0" cellpadding="2" cellspacing="0">
<tr id="tdValue" runat="server"><td>Value:</td><td><asp:TextBox id="txtValue" runat="server" Width="200" /></td>
<td><asp:LinkButton id="btnAllowedValue" runat="server">Add</asp:LinkButton> <asp:LinkButton id="btnReturn" runat="server">Return</asp:LinkButton></td></tr>
<tr id="tdGroup" runat="server"><td colspan="3"><asp:CheckBox id="chkShowGroup" runat="server" AutoPostBack="true" Text="Show groups" />
<asp:CheckBox id="chkExpandGroup" runat="server" AutoPostBack="true" Text="Expand groups" /></td></tr>
<tr id="tdUser" runat="server"><td>User or group:</td><td><asp:DropDownList id="ddlValue" runat="server" /></td>
<td><asp:LinkButton id="btnAllowedUser" runat="server">Add</asp:LinkButton> <asp:LinkButton id="btnUserReturn" runat="server">Return</asp:LinkButton></td></tr>
</table>
<grid:ITAGrid id="grdAllowdValue" runat="server" />
<asp:TextBox id="txtCurrentPageIndex" runat="server" style="display:none" Text="1" />
<asp:TextBox id="txtSortExpression" runat="server" style="display:none" />
<asp:TextBox id="txtCurrentGridRowAndColumn" runat="server" style="display:none" />
<asp:TextBox id="checkBoxValue" runat="server" style="display:none" />
<asp:TextBox id="oldcheckBoxValue" runat="server" style="display:none" />
<asp:TextBox id="Key" runat="server" style="display:none" />
<asp:TextBox id="changeColumnSeatInfo" runat="server" style="display:none" />
<asp:TextBox id="changeRowSeatInfo" runat="server" style="display:none" />
<asp:TextBox id="RadioValue" runat="server" style="display:none" />
<asp:TextBox id="DropDownListValueInGrid" runat="server" style="display:none" />
<asp:TextBox id="TextBoxValueInGrid" runat="server" style="display:none" />
<script src="../../js/ITAGrid.js" type="text/javascript"></script>
</td></tr></table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

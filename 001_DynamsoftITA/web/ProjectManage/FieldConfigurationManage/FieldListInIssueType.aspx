<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldListInIssueType" AutoEventWireup="false" %>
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
<table border="0" cellpadding="2" cellspacing="0">
<tr id="tdMessage" runat="server"><td><asp:Label id="lblMessage" runat="server" /></td></tr>
</table>
<p>Field: <asp:DropDownList id="ddlFields" runat="server" /> <asp:LinkButton id="btnAdd" runat="server">Add</asp:LinkButton></p>
<grid:ITAGrid id="grdIssueType" runat="server" />
<div id="divTips" runat="server"><%=strQuickGuideContent%></div>
<asp:CheckBox id="chklRequired" runat="server" Visible="false" /><asp:CheckBox id="chklReadOnly" runat="server" Visible="false" /><asp:CheckBox id="chklServerDefault" runat="server" Visible="false" />
<asp:CheckBox id="chklEmpty" runat="server" Visible="false" /><asp:CheckBox id="chklCopy" runat="server" Visible="false" /><asp:CheckBox id="chklDefault" runat="server" Visible="false" />
<asp:CheckBox id="chklAllowedValues" runat="server" Visible="false" /><asp:CheckBox id="chklWhen" runat="server" Visible="false" /><asp:CheckBox id="chklWhennot" runat="server" Visible="false" />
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

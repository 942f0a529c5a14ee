<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldRuleList" AutoEventWireup="false" %>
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
<table border="0" cellpadding="2" cellspacing="0" width="100%">
<tr id="trGrid" runat="server"><td><grid:ITAGrid id="grdRule" runat="server" /></td></tr>
<tr id="trQuickGuide" runat="server"><td>Tick a rule's Active box to switch it on or off; the configure icon sets a rule's values.
<p><b id="NoteMessageTitle" runat="server">Note:</b> <span id="NoteMessage" runat="server">the Copy, Default and Allowed Values rules act on the issue form as the field is filled in; Required, Read Only and Empty lock or check the field.</span></p></td></tr>
<tr id="trState" runat="server"><td><b id="StateNote" runat="server">Note:</b> <span id="StateMessage" runat="server">the values of the State field come from the workflow; set its rules on the workflow's transitions.</span></td></tr>
</table>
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

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldRuleWhenOrWhennotConfigure" AutoEventWireup="false" %>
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
<asp:Label id="lblMessage" runat="server" /><asp:Label id="lblTextMessage" runat="server" />
<p><asp:Label id="lblWhen" runat="server" /> <a id="btnReturn" runat="server">Return</a></p>
<grid:ITAGrid id="grdRule" runat="server" />
<p><b id="NoteMessageTitle" runat="server">Note:</b>
<span id="NoteMessage_When" runat="server"><asp:Label id="lblWhenMessage" runat="server">tick a rule's Active box to apply it while the condition holds; the configure icon sets its values.</asp:Label></span>
<span id="NoteMessage_WhenNot" runat="server"><asp:Label id="lblWhennotMessage" runat="server" /></span></p>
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

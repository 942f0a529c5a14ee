<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldRuleAllowedValuesDelete" AutoEventWireup="false" %>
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
<p><img id="imgIcon" runat="server" src="../../images/blank.gif" alt="" /> <asp:Label id="lblComfirm" runat="server" /></p>
<asp:LinkButton id="btnYes" runat="server">Yes</asp:LinkButton> <asp:LinkButton id="btnNo" runat="server">No</asp:LinkButton>
</td></tr></table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

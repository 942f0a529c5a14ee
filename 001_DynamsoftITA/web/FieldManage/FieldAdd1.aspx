<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldAdd1" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<%@ Register TagPrefix="ita" TagName="AdminMenu" Src="~/AdminMenu.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageFooter" Src="~/PageFooter.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" />
<ita:AdminMenu id="ucAdminMenu" runat="server" />
<h3>Add Field: choose its type</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td><asp:RadioButton id="radString" runat="server" GroupName="FieldType" Checked="true" Text="String" /></td></tr>
<tr><td><asp:RadioButton id="radUser" runat="server" GroupName="FieldType" Text="User" /></td></tr>
<tr><td><asp:RadioButton id="radHtml" runat="server" GroupName="FieldType" Text="HTML" /></td></tr>
<tr><td><asp:RadioButton id="radPlainText" runat="server" GroupName="FieldType" Text="Plain Text" /></td></tr>
<tr><td><asp:RadioButton id="radInteger" runat="server" GroupName="FieldType" Text="Integer" /></td></tr>
<tr><td><asp:RadioButton id="radDecimal" runat="server" GroupName="FieldType" Text="Decimal" /></td></tr>
<tr><td><asp:RadioButton id="radDate" runat="server" GroupName="FieldType" Text="Date" /></td></tr>
<tr><td><asp:RadioButton id="radDateTime" runat="server" GroupName="FieldType" Text="Date Time" /></td></tr>
</table>
<asp:LinkButton id="btnNext" runat="server">Next</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.UserEditBaseInfo" AutoEventWireup="false" %>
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
<h3>Edit User</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>User name:</td><td><input type="text" id="txtUserName" runat="server" /></td></tr>
<tr><td>Email:</td><td><input type="text" id="txtEmail" runat="server" /></td></tr>
<tr><td>Address:</td><td><input type="text" id="txtAddress" runat="server" /></td></tr>
<tr><td>Telephone:</td><td><input type="text" id="txtTelephone" runat="server" /></td></tr>
<tr><td>Cellphone:</td><td><input type="text" id="txtCellphone" runat="server" /></td></tr>
<tr><td>Description:</td><td><textarea id="txtDescription" runat="server" rows="4" cols="40"></textarea></td></tr>
<tr><td><span id="lblIsActive" runat="server">Active:</span></td><td><asp:CheckBox id="chkIsActive" runat="server" /></td></tr>
</table>
<asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.UserManage.ChangePassword" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageFooter" Src="~/PageFooter.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" />
<h3>Change Password</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Old password:</td><td><input type="password" id="txtOldPassword" runat="server" /></td></tr>
<tr><td>New password:</td><td><input type="password" id="txtNewPassword" runat="server" /></td></tr>
<tr><td>Retype new password:</td><td><input type="password" id="txtRetypepassword" runat="server" /></td></tr>
</table>
<asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

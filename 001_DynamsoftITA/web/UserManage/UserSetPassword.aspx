<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.UserSetPassword" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3>Set Password</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0"><tr><td id="tdNarrowContent" runat="server">
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>New password:</td><td><input type="password" id="txtNewPassword" runat="server" /></td></tr>
<tr><td>Retype new password:</td><td><input type="password" id="txtRetypepassword" runat="server" /></td></tr>
</table>
</td></tr></table>
<table id="tblInfo" runat="server" border="0" cellpadding="3" cellspacing="0"><tr><td><asp:Label id="lblInfo" runat="server" /></td></tr></table>
<asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton>
</form>
</body>
</html>

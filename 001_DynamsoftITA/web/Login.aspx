<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Login" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head>
<ita:HtmlHead id="ucHtmlHead" runat="server" />
<script type="text/javascript">
function ClearCookie() {
	if (!document.getElementById('chkboxRememberMeNextTime').checked)
		document.cookie = '_RMTTAA_=FALSE; path=<%=Path%>';
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table border="0" cellpadding="4" cellspacing="0" align="center">
<tr><td colspan="2"><h3><asp:Label id="LoginLabel" runat="server">Log in</asp:Label></h3></td></tr>
<tr><td colspan="2"><asp:Label id="lblMessage" runat="server" ForeColor="Red" /></td></tr>
<% if (IsHosted) { %>
<tr><td>Organization:</td><td><asp:TextBox id="txtOrganizationId" runat="server" /></td></tr>
<% } %>
<tr><td>User name:</td><td><asp:TextBox id="txtUserName" runat="server" /></td></tr>
<tr><td>Password:</td><td><asp:TextBox id="txtPassword" runat="server" TextMode="Password" /></td></tr>
<tr><td></td><td><asp:CheckBox id="chkboxRememberMeNextTime" runat="server" Text="Remember me next time" /></td></tr>
<tr><td></td><td>
<input type="submit" id="btnLogin" runat="server" value="Log in" />
<input type="button" id="btnForgotPassword" runat="server" value="Forgot password" onclick="window.location.href='UserManage/UserForgotPassword.aspx';" />
</td></tr>
<tr><td></td><td><a id="Topmenu_MainPageTemplate_LinkHelp" runat="server" target="_blank">Help</a></td></tr>
<tr><td colspan="2"><asp:Label id="lbEdition" runat="server" /></td></tr>
</table>
<input type="hidden" id="txtScreenWidth" runat="server" />
<input type="hidden" id="txtIsLogin" runat="server" />
<script type="text/javascript">document.getElementById('txtScreenWidth').value = screen.width;</script>
</form>
</body>
</html>

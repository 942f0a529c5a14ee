<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.UserForgotPassword" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<script type="text/javascript">
// Only the box of the chosen way (user name or e-mail) is enabled, so only it is posted.
function chooseBy(byEmail) {
	document.getElementById('txtUserName').disabled = byEmail;
	document.getElementById('txtEmail').disabled = !byEmail;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h3>Forgot Password</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0"><tr><td id="tdNarrowContent" runat="server">
<p><asp:Label id="lblMessage" runat="server" /></p>
<table border="0" cellpadding="3" cellspacing="0">
<% if (IsHosted) { %>
<tr><td>Organization ID:</td><td><input type="text" id="txtOrganizationID" runat="server" /> <asp:Label id="lblOrgErrorMessage" runat="server" ForeColor="Red" /></td></tr>
<% } %>
<tr><td><asp:RadioButton id="radUserName" runat="server" GroupName="by" Text="User name:" onclick="chooseBy(false)" /></td><td><input type="text" id="txtUserName" runat="server" /> <asp:Label id="lblUserErrorMessage" runat="server" ForeColor="Red" /></td></tr>
<tr><td><asp:RadioButton id="radEmail" runat="server" GroupName="by" Text="E-mail address:" onclick="chooseBy(true)" /></td><td><input type="text" id="txtEmail" runat="server" /> <asp:Label id="lblEmailErrorMessage" runat="server" ForeColor="Red" /></td></tr>
<% if (IsHosted) { %>
<tr><td>Verification code:</td><td><img src="ValidationCodeImg.aspx" alt="" /> <asp:TextBox id="txtVerify" runat="server" /> <asp:Label id="lblErrVerify" runat="server" ForeColor="Red" /></td></tr>
<% } %>
</table>
<asp:LinkButton id="btnSave" runat="server">Submit</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton>
</td></tr></table>
<table id="tblInfo" runat="server" border="0" cellpadding="3" cellspacing="0"><tr><td><asp:Label id="lblInfo" runat="server" /></td></tr></table>
<asp:LinkButton id="btnReturn" runat="server">Return to log in</asp:LinkButton>
<script type="text/javascript">chooseBy(document.getElementById('radEmail').checked);</script>
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.PasswordPolicy" AutoEventWireup="false" %>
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
<h3 id="lblPasswordPolicy" runat="server">Password Policy</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td colspan="2"><input type="checkbox" id="chkEnablePasswordPolicy" runat="server" /> Enable password policy</td></tr>
<tr><td colspan="2"><input type="checkbox" id="chkPasswordComplexityRequired" runat="server" /> Password must meet complexity requirements</td></tr>
<tr><td><span id="lblMinimumPasswordLength" runat="server">Minimum password length:</span></td><td><input type="text" id="txtMinimumPasswordLength" runat="server" size="6" /></td></tr>
<tr><td><span id="lblEnforcePasswordHistory" runat="server">Passwords remembered:</span></td><td><input type="text" id="txtEnforcePasswordHistory" runat="server" size="6" /></td></tr>
</table>
<asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

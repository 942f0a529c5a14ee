<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.SmtpServer" AutoEventWireup="false" %>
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
<h3 id="lblSmtpMailServer" runat="server">SMTP Mail Server</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td><span id="lblServerName" runat="server">Server name:</span></td><td><input type="text" id="txtServerName" runat="server" /></td></tr>
<tr><td><span id="lblServerPort" runat="server">Server port:</span></td><td><input type="text" id="txtServerPort" runat="server" size="6" /></td></tr>
<tr><td></td><td><input type="checkbox" id="chkUseSSL" runat="server" /> Use SSL</td></tr>
<tr><td></td><td><input type="checkbox" id="chkAuthentication" runat="server" /> Server requires authentication</td></tr>
<tr><td><span id="lblUserName" runat="server">User name:</span></td><td><input type="text" id="txtUserName" runat="server" /></td></tr>
<tr><td><span id="lblPassword" runat="server">Password:</span></td><td><input type="password" id="txtPassword" runat="server" /></td></tr>
<tr><td><span id="lblReturnAddress" runat="server">Return address:</span></td><td><input type="text" id="txtReturnAddress" runat="server" /></td></tr>
<tr><td><span id="lblSenderName" runat="server">Sender name:</span></td><td><input type="text" id="txtSenderName" runat="server" /></td></tr>
<tr><td><span id="lblConnectionTimeOut" runat="server">Connection timeout (seconds):</span></td><td><input type="text" id="txtConnectionTimeOut" runat="server" size="6" /></td></tr>
<tr><td>Send notifications:</td><td><asp:DropDownList id="ddlServerInternal" runat="server" /></td></tr>
<tr><td>Max fail times:</td><td><input type="text" id="txtMaxFailTimes" runat="server" size="6" /></td></tr>
<tr><td></td><td><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton></td></tr>
<tr><td>Send a test mail to:</td><td><input type="text" id="txtrecipientEmailAddress" runat="server" /> <asp:LinkButton id="btnSend" runat="server">Send</asp:LinkButton></td></tr>
</table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

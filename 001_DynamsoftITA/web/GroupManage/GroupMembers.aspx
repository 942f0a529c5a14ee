<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.GroupMembers" AutoEventWireup="false" %>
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
<h3 id="lblGroupMembers" runat="server">Group Members</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Users not in the group</td><td></td><td>Users in the group</td></tr>
<tr><td><asp:ListBox id="lstUsersNotIn" runat="server" SelectionMode="Multiple" Rows="10" Width="200" /></td>
<td align="center">
<input type="submit" id="btnToRight" runat="server" value="&gt;" /><br />
<input type="submit" id="btnAllToRight" runat="server" value="&gt;&gt;" /><br />
<input type="submit" id="btnToLeft" runat="server" value="&lt;" /><br />
<input type="submit" id="btnAllToLeft" runat="server" value="&lt;&lt;" /></td>
<td><asp:ListBox id="lstUsersIn" runat="server" SelectionMode="Multiple" Rows="10" Width="200" /></td></tr>
</table>
<asp:LinkButton id="btnReturn" runat="server">Return</asp:LinkButton>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

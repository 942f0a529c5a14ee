<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.PageHeader" AutoEventWireup="false" %>
<table width="100%" border="0" cellpadding="2" cellspacing="0">
<tr>
<td><b>Issue Tracking</b></td>
<td align="right">
<% if (!isSimple) { %>
<a href="<%=strPagePath%>Home.aspx" target="_top">Home</a> |
<a href="<%=strPagePath%>Admin.aspx" target="_top">Admin</a> |
<a href="<%=strPagePath%>UserManage/Profile.aspx" target="_top">Profile</a> |
<% } %>
<a id="PageHeader_HelpLink" href="<%=strHelpLink%>" target="_blank">Help</a> |
<a href="<%=strPagePath%>About.aspx" target="_top">About</a>
<% if (!isAbout) { %> | <a href="<%=strPagePath%>Logout.aspx" target="_top"><%=strLogoutName%></a><% } %>
<input type="text" id="txtPageHeader_LinkHelp" runat="server" style="display:none" />
<input type="text" id="txtPageHeader_Logout" runat="server" style="display:none" />
<input type="button" id="txtEventButton" runat="server" style="display:none" />
</td>
</tr>
</table>
<hr />

<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.PageFooter" AutoEventWireup="false" %>
<hr />
<a href="<%=pagePath%>About.aspx">About</a> <asp:Label id="lbEdition" runat="server" />

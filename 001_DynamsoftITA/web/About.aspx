<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.About" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" IsAbout="true" />
<h3><asp:Label id="lblPageTitle" runat="server">About</asp:Label></h3>
<p><asp:Label id="lbEdition" runat="server" /></p>
<p><asp:Label id="lbCopyright" runat="server" /></p>
<a href="<%=strPath%>Home.aspx">Home</a>
</form>
</body>
</html>

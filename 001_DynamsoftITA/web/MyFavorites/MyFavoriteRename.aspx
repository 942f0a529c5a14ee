<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.MyFavoriteRename" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Query:</td><td><input type="text" id="txtDestiny" runat="server" size="60" /></td></tr>
<tr><td>Name:</td><td><input type="text" id="txtFavoriteName" runat="server" size="50" /></td></tr>
<tr><td></td><td><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton></td></tr>
</table>
</form>
</body>
</html>

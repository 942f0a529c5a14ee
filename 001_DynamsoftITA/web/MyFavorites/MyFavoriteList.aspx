<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.MyFavoriteList" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<style type="text/css">.DataGrid a[title]::after { content: attr(title); } /* the grid's image links show their names */</style></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server">My Favorites</asp:Label></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr id="trQuickGuide" runat="server"><td>
<% if (isQuickGuideContent) { %>
<div id="NoteMessageTitle" runat="server"><b>Note</b></div>
<div id="NoteMessage" runat="server">You have no favorites yet. Open a query list and use "Add to My Favorites" on a query.</div>
<% } %>
</td></tr>
</table>
<grid:ITAGrid id="grdFavorite" runat="server" />
<asp:TextBox id="txtCurrentPageIndex" runat="server" style="display:none" />
<asp:TextBox id="txtSortExpression" runat="server" style="display:none" />
<asp:TextBox id="txtCurrentGridRowAndColumn" runat="server" style="display:none" />
<asp:TextBox id="checkBoxValue" runat="server" style="display:none" />
<asp:TextBox id="oldcheckBoxValue" runat="server" style="display:none" />
<asp:TextBox id="Key" runat="server" style="display:none" />
<asp:TextBox id="changeColumnSeatInfo" runat="server" style="display:none" />
<asp:TextBox id="changeRowSeatInfo" runat="server" style="display:none" />
<asp:TextBox id="RadioValue" runat="server" style="display:none" />
<asp:TextBox id="DropDownListValueInGrid" runat="server" style="display:none" />
<asp:TextBox id="TextBoxValueInGrid" runat="server" style="display:none" />
</form>
</body>
</html>

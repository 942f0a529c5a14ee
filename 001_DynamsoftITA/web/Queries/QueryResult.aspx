<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.QueryResult" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<style type="text/css">.DataGrid a[title]::after { content: attr(title); } /* the grid's image links show their names */</style></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<p>
<asp:LinkButton id="btnEditQuery" runat="server">Edit Query</asp:LinkButton>
<a id="btnPrint" runat="server" target="_blank">Print</a>
<asp:LinkButton id="btnExport" runat="server">Export</asp:LinkButton>
</p>
<p>
<asp:Label id="lblSearchFor" runat="server">Search for</asp:Label>
<input type="text" id="txtSearchContent" runat="server" />
<asp:Label id="lblIn" runat="server">in</asp:Label>
<asp:DropDownList id="ddlSearchScope" runat="server" />
<asp:LinkButton id="btnGo" runat="server">Go</asp:LinkButton>
</p>
<grid:ITAGrid id="grdIssue" runat="server" />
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
<input type="hidden" id="txtScreenWidth" runat="server" />
</form>
</body>
</html>

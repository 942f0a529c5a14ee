<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Distribution" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table>
<tr><td valign="top">Issue types:</td><td><asp:ListBox id="lstIssueType" runat="server" SelectionMode="Multiple" Rows="4" /></td></tr>
<tr><td>Field 1 (X axis):</td><td><asp:DropDownList id="ddlField1" runat="server" /> <asp:DropDownList id="ddlField1Order" runat="server" /></td></tr>
<tr><td>Field 2 (Legend):</td><td><asp:DropDownList id="ddlField2" runat="server" /> <asp:DropDownList id="ddlField2Order" runat="server" /></td></tr>
<tr><td>Chart:</td><td><asp:DropDownList id="ddlDisplayType" runat="server" /></td></tr>
<tr id="tdStyle" runat="server"><td>Style:</td><td><asp:CheckBox id="chklStyle" runat="server" Text="3D" /></td></tr>
<tr><td></td><td><asp:LinkButton id="btnView" runat="server">View</asp:LinkButton></td></tr>
</table>
<grid:ITAGrid id="grdDataGrid" runat="server" />
<div id="divChartDiv" runat="server"></div>
<asp:TextBox id="txtCurrentPageIndex" runat="server" style="display:none" Text="1" />
<asp:TextBox id="txtSortExpression" runat="server" style="display:none" />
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

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Aging" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table>
<tr><td valign="top">Issue types:</td><td><asp:ListBox id="lstIssueType" runat="server" SelectionMode="Multiple" Rows="4" AutoPostBack="true" /></td></tr>
<tr><td valign="top">States:</td><td><asp:ListBox id="lstState" runat="server" SelectionMode="Multiple" Rows="4" /></td></tr>
<tr><td>Legend:</td><td><asp:DropDownList id="ddlField" runat="server" /> <asp:DropDownList id="ddlFieldOrder" runat="server" /></td></tr>
<tr><td>Start date:</td><td><asp:DropDownList id="ddlStartDate" runat="server" /> <input type="text" id="txtStartDate" runat="server" /></td></tr>
<tr><td>End date:</td><td><asp:DropDownList id="ddlEndDate" runat="server" /> <input type="text" id="txtEndDate" runat="server" /></td></tr>
<tr><td>Interval:</td><td><input type="text" id="txtIntervalNum" runat="server" /> <asp:DropDownList id="ddlInterval" runat="server" /></td></tr>
<tr><td>Number of intervals:</td><td><input type="text" id="txtNumberOf" runat="server" /></td></tr>
<tr><td></td><td><asp:CheckBox id="chkIsCumulative" runat="server" Text="Cumulative" /></td></tr>
<tr id="tdDisplay" runat="server"><td>Chart:</td><td><asp:DropDownList id="ddlDisplayType" runat="server" /></td></tr>
<tr><td></td><td><asp:LinkButton id="btnView" runat="server">View</asp:LinkButton></td></tr>
</table>
<p>Per page: <asp:DropDownList id="ddlPerPage" runat="server" AutoPostBack="true" /></p>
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
<input type="text" id="txtDateFormat" runat="server" style="display:none" />
</form>
</body>
</html>

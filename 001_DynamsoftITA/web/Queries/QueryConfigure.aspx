<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.QueryConfigure" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="UCITAGrid" Src="~/UCITAGrid.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<style type="text/css">.DataGrid a[title]::after { content: attr(title); } /* the grid's image links show their names */</style>
<script type="text/javascript">
// Switches between the conditions tab and the display columns tab; the server reads the
// open tab from txtIsShowQueryConditionTab.
function showQueryTab(conditions) {
	document.getElementById("div_tab_1").style.display = conditions ? "" : "none";
	document.getElementById("div_tab_2").style.display = conditions ? "none" : "";
	document.getElementById("btnSave").style.display = conditions ? "none" : "";
	document.getElementById("btnCancel").style.display = conditions ? "none" : "";
	document.getElementById("txtIsShowQueryConditionTab").value = conditions ? "True" : "False";
	return false;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<p><asp:LinkButton id="btnEditQueryName" runat="server">Rename</asp:LinkButton>
<asp:LinkButton id="btnReturn" runat="server">Return</asp:LinkButton></p>
<table id="ITA_MultiTabs_Table" runat="server" border="1" cellpadding="3" cellspacing="0">
<tr>
<td id="td_tab_1" runat="server"><a href="#" onclick="return showQueryTab(true)">Query Conditions</a></td>
<td id="td_tab_2" runat="server"><a href="#" onclick="return showQueryTab(false)">Display Columns</a></td>
</tr>
</table>
<input type="hidden" id="txtIsShowQueryConditionTab" runat="server" />
<div id="div_tab_1" runat="server">
<p><asp:LinkButton id="btnAddCondition" runat="server">Add Condition</asp:LinkButton></p>
<ita:UCITAGrid id="grdQueryConditions" runat="server" />
<div id="divQueryCondtion" runat="server"></div>
<p>Order by <asp:DropDownList id="ddlFieldsForSort" runat="server" />
<asp:DropDownList id="ddlAscOrDesc" runat="server" />
<asp:LinkButton id="btnSetOrder" runat="server">Set Order</asp:LinkButton></p>
<div id="div_Query_Example1" runat="server"></div>
</div>
<div id="div_tab_2" runat="server">
<p><asp:DropDownList id="ddlFieldsForAddColumn" runat="server" />
<asp:LinkButton id="btnAddFieldToColumn" runat="server">Add Column</asp:LinkButton></p>
<ita:UCITAGrid id="grdDisplayColumns" runat="server" />
<p><asp:Label id="Label2" runat="server">Issues per page:</asp:Label> <asp:TextBox id="txtPageSize" runat="server" Columns="5" /></p>
<div id="Div1" runat="server"></div>
</div>
<p><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton></p>
</form>
</body>
</html>

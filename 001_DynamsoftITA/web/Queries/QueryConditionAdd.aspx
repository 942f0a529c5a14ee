<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.QueryConditionAdd" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<script type="text/javascript">
// The server saves the value from the hidden txtValue: a value picked from the list or typed.
function setConditionValue(value) {
	document.getElementById("txtValue").value = value;
	document.getElementById("txtValueText").value = value;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><th>And/Or</th><th>(</th><th>Field</th><th>Operator</th><th>Value</th><th>)</th></tr>
<tr>
<td><asp:DropDownList id="ddlAndOr" runat="server" /></td>
<td><asp:DropDownList id="ddlLeft" runat="server" /></td>
<td><asp:DropDownList id="ddlField" runat="server" AutoPostBack="true" /></td>
<td><asp:DropDownList id="ddlOperator" runat="server" /></td>
<td><input type="text" id="txtValueText" value="<%=HttpUtility.HtmlAttributeEncode(txtValue.Value)%>" oninput="setConditionValue(this.value)" onchange="setConditionValue(this.value)" />
<asp:DropDownList id="ddlValue" runat="server" onchange="setConditionValue(this.value)" />
<img id="imgCalendar" runat="server" src="../images/blank.gif" alt="" />
<% if (imgCalendar.Visible) { %>(date as <%=HttpUtility.HtmlEncode(txtDateFormat.Value)%>)<% } %>
<input type="hidden" id="txtValue" runat="server" />
<script type="text/javascript">if (document.getElementById("txtValue").value == "" && document.getElementById("ddlValue").selectedIndex >= 0) setConditionValue(document.getElementById("ddlValue").value);</script>
<input type="text" id="txtDateFormat" runat="server" style="display:none" /></td>
<td><asp:DropDownList id="ddlRight" runat="server" /></td>
</tr>
<tr><td colspan="6"><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton></td></tr>
</table>
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.NotificationEdit" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<%@ Register TagPrefix="ita" TagName="AdminMenu" Src="~/AdminMenu.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageFooter" Src="~/PageFooter.ascx" %>
<%@ Register TagPrefix="ita" TagName="TreeView" Src="~/TreeView.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<script type="text/javascript">
// The server saves the value from the hidden txtValue: a value picked from the list or typed.
function setEventValue(value) {
	document.getElementById("txtValue").value = value;
	document.getElementById("txtValueText").value = value;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" />
<ita:AdminMenu id="ucAdminMenu" runat="server" />
<table border="0" cellpadding="4" cellspacing="0" width="100%"><tr>
<td valign="top" width="220"><ita:TreeView id="tvwProject" runat="server" /></td>
<td valign="top">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Event name:</td><td><input type="text" id="txtName" runat="server" /></td></tr>
<tr id="trDescription" runat="server"><td>When:</td><td><asp:Label id="lblWhenContect" runat="server" /></td></tr>
<tr id="trEventField" runat="server"><td>When field:</td><td><asp:DropDownList id="ddlField" runat="server" AutoPostBack="true" /></td></tr>
<tr id="trFieldValue" runat="server"><td>Changes to:</td><td><input type="text" id="txtValueText" value="<%=HttpUtility.HtmlAttributeEncode(txtValue.Value)%>" oninput="setEventValue(this.value)" onchange="setEventValue(this.value)" />
<asp:DropDownList id="ddlValue" runat="server" onchange="setEventValue(this.value)" />
<img id="imgCalendar" runat="server" src="../../images/blank.gif" alt="" />
<input type="hidden" id="txtValue" runat="server" /><input type="hidden" id="txtFieldType" runat="server" />
<input type="text" id="txtDateFormat" runat="server" style="display:none" /></td></tr>
<tr><td>E-mail format:</td><td><asp:DropDownList id="ddlEmailFormat" runat="server" /></td></tr>
<tr><td></td><td><asp:CheckBox id="ckIncludeComment" runat="server" Text="Include comments" /></td></tr>
<tr><td></td><td><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton></td></tr>
</table>
</td></tr></table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

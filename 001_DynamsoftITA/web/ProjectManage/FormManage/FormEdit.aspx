<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FormEdit" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<%@ Register TagPrefix="ita" TagName="AdminMenu" Src="~/AdminMenu.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageFooter" Src="~/PageFooter.ascx" %>
<%@ Register TagPrefix="ita" TagName="TreeView" Src="~/TreeView.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<style type="text/css">.FormTab_TdActive { font-weight: bold; border: 1px solid; } .FormTab_TdHidden { cursor: pointer; text-decoration: underline; }</style>
<script type="text/javascript">
// Shows tab i of the preview (the cells the code made clickable) and hides the others.
function handleTabEvent(i) {
	for (var j = 0; j < 4; j++) {
		var td = document.getElementById('tab_td_' + j), div = document.getElementById('tab_div_' + j);
		if (td == null || div == null || td.className == 'FormTab_Td') continue;
		td.className = (j == i) ? 'FormTab_TdActive' : 'FormTab_TdHidden';
		div.style.display = (j == i) ? '' : 'none';
	}
}
// A tab's order box is posted only while its tab is checked.
function enableOrder(chk, id) { document.getElementById(id).disabled = !chk.checked; }
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" />
<ita:AdminMenu id="ucAdminMenu" runat="server" />
<table border="0" cellpadding="4" cellspacing="0" width="100%"><tr>
<td valign="top" width="220"><ita:TreeView id="tvwProject" runat="server" /></td>
<td valign="top">
<h3><asp:Label id="FormMgrTitleLabel" runat="server">Form Management</asp:Label></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<p><b><asp:Label id="lblEdit" runat="server">Edit</asp:Label></b></p>
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Add field:</td><td><asp:DropDownList id="ddlFieldToAdd" runat="server" /> row <asp:DropDownList id="ddlRow" runat="server" />
<asp:RadioButton id="radLeft" runat="server" GroupName="Position" Checked="true" Text="Left" />
<asp:RadioButton id="radRight" runat="server" GroupName="Position" Text="Right" />
<asp:RadioButton id="radWholeRow" runat="server" GroupName="Position" Text="Whole row" /></td>
<td><input type="submit" id="btnAddField" runat="server" value="Add" /></td></tr>
<tr><td>Change height:</td><td><asp:DropDownList id="ddlFieldHeight" runat="server" onchange="document.getElementById('txtFieldHeight').value = this.value.split(',')[1];" />
<asp:TextBox id="txtFieldHeight" runat="server" Columns="5" /> px</td>
<td><input type="submit" id="btnChangeHeight" runat="server" value="Change" /></td></tr>
<tr><td>Remove field:</td><td><asp:DropDownList id="ddlFieldToRemove" runat="server" /></td>
<td><input type="submit" id="btnRemoveField" runat="server" value="Remove" /></td></tr>
<tr><td valign="top">Tabs (order):</td><td>
<asp:CheckBox id="chkHistory" runat="server" Text="History" onclick="enableOrder(this, 'txtOrderHistory')" /> <asp:TextBox id="txtOrderHistory" runat="server" Columns="2" />
<asp:CheckBox id="chkLinks" runat="server" Text="Links" onclick="enableOrder(this, 'txtOrderLinks')" /> <asp:TextBox id="txtOrderLinks" runat="server" Columns="2" />
<asp:CheckBox id="chkAttachments" runat="server" Text="Attachments" onclick="enableOrder(this, 'txtOrderAttachments')" /> <asp:TextBox id="txtOrderAttachments" runat="server" Columns="2" />
<asp:CheckBox id="chkComments" runat="server" Text="Comments" onclick="enableOrder(this, 'txtOrderComments')" /> <asp:TextBox id="txtOrderComments" runat="server" Columns="2" /></td>
<td valign="top"><input type="submit" id="btnSave" runat="server" value="Save tabs" /></td></tr>
</table>
<p><b><asp:Label id="lblPreview" runat="server">Preview</asp:Label></b></p>
<div id="divcontrols" runat="server" EnableViewState="false"></div>
<table id="ITA_FormTabTable" runat="server" border="0" cellpadding="3" cellspacing="0" width="100%">
<tr><td id="tab_td_0" runat="server"></td><td id="tab_td_1" runat="server"></td><td id="tab_td_2" runat="server"></td><td id="tab_td_3" runat="server"></td></tr>
<tr><td colspan="4"><div id="tab_div_0" runat="server"></div><div id="tab_div_1" runat="server"></div><div id="tab_div_2" runat="server"></div><div id="tab_div_3" runat="server"></div></td></tr>
</table>
</td></tr></table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

<%@ Control Language="c#" Inherits="Dynamsoft.ITA.WebControls.LinkControl" AutoEventWireup="false" %>
<asp:Label id="ErrorMessageText" runat="server"></asp:Label>
<table id="tb_AddLink" runat="server" style="display:none">
	<tr>
		<td><a href="javascript:ITA_LinkControl_OpenPicker();">Select issue to link</a> <asp:Label id="lblDescription" runat="server"></asp:Label>
			Description: <input type="text" oninput="document.getElementById('<%=strAddedDescription.ClientID%>').value = this.value;" />
			<input type="hidden" id="strAddedIssueId" runat="server" />
			<input type="hidden" id="strAddedDescription" runat="server" />
		</td>
	</tr>
</table>
<input type="hidden" id="strDeleted" runat="server" />
<table border="1" cellpadding="2" cellspacing="0" width="100%">
	<tr id="controlRow" runat="server"><td colspan="2">Linked issues: <a href="javascript:ITA_LinkControl_OpenPicker();">Add link</a></td></tr>
	<asp:Repeater id="Repeater_Link" runat="server">
		<ItemTemplate>
			<tr>
				<td><a href="LinkedIssueInfo.aspx?IssueId=<%# DataBinder.Eval(Container.DataItem, "IssueId") %>" target="_blank"><%# DataBinder.Eval(Container.DataItem, "IssueId") %>: <%# DataBinder.Eval(Container.DataItem, "Title") %></a> <asp:PlaceHolder runat="server" Visible="<%# !IsView %>"><a href="#" onclick="ITA_LinkControl_DeleteLink(this, '<%# DataBinder.Eval(Container.DataItem, "LinkId") %>'); return false;">Remove</a></asp:PlaceHolder></td>
				<td><%# DataBinder.Eval(Container.DataItem, "Description") %></td>
			</tr>
		</ItemTemplate>
	</asp:Repeater>
</table>
<script type="text/javascript">
// Opens the issue picker (UserControls/IssuePicker.aspx), which hands the chosen issue back here.
function ITA_LinkControl_OpenPicker()
{
	document.getElementById("<%=tb_AddLink.ClientID%>").style.display = "";
	window.open("<%=applicationPath%>/UserControls/IssuePicker.aspx?ProjectId=<%=iProjectId%>", "ITA_IssuePicker", "width=900,height=600,scrollbars=yes,resizable=yes");
}
function ITA_LinkControl_SetAddedLink(strIssueId, strTitle)
{
	document.getElementById("<%=strAddedIssueId.ClientID%>").value = strIssueId;
	document.getElementById("<%=lblDescription.ClientID%>").textContent = strIssueId + ": " + strTitle;
}
// The link added on this form: [issue id, description] ("" when none).
function GetAddedLinkInfo()
{
	var objId = document.getElementById("<%=strAddedIssueId.ClientID%>");
	var objDescription = document.getElementById("<%=strAddedDescription.ClientID%>");
	return [objId ? objId.value : "", objDescription ? objDescription.value : ""];
}
// Hides the link's row and adds its id to the ids sent as deleted on Save.
function ITA_LinkControl_DeleteLink(objAnchor, strLinkId)
{
	var objDeleted = document.getElementById("<%=strDeleted.ClientID%>");
	objDeleted.value += (objDeleted.value == "" ? "" : ",") + strLinkId;
	objAnchor.parentNode.parentNode.style.display = "none";
}
// The ids of the links deleted on this form, comma separated ("" when none).
function GetDeletedLinkIDs()
{
	var objDeleted = document.getElementById("<%=strDeleted.ClientID%>");
	return objDeleted ? objDeleted.value : "";
}
</script>

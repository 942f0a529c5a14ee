<%@ Control Language="c#" Inherits="Dynamsoft.ITA.WebControls.CommentControl" AutoEventWireup="false" %>
<asp:Label id="ErrorMessageText" runat="server"></asp:Label>
<div id="CommentEditArea" runat="server"></div>
<table border="1" cellpadding="2" cellspacing="0" width="100%">
	<tr id="controlRow" runat="server"><td>Previous comments:</td></tr>
	<asp:Repeater id="Repeater_Comment" runat="server">
		<ItemTemplate>
			<tr><td><%# System.Web.HttpUtility.HtmlEncode(System.Convert.ToString(DataBinder.Eval(Container.DataItem, "CreatedBy"))) %> at <%# DataBinder.Eval(Container.DataItem, "CreatedDate") %></td></tr>
			<tr><td><div id="CommentContent" runat="server"></div></td></tr>
		</ItemTemplate>
	</asp:Repeater>
</table>
<script type="text/javascript">
// The comment typed in the editor (a textarea), sent with the issue on Save as the editor would
// send it: HTML-encoded, with line breaks as <br>.
function GetCommentText()
{
	var objEditor = document.getElementById("<%=strFCKClientId%>");
	return objEditor ? objEditor.value.replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;").replace(/\n/g, "<br>") : "";
}
// Called before the Comment tab is shown on the create and edit pages: the editor is always in
// edit mode, so there is nothing to switch.
function ITA_LocalFunction_CommentControl_SwitchToEditMode()
{
}
</script>

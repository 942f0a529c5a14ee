<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Control_IFrameForAttachments" AutoEventWireup="false" %>
<html>
<head><title>Attachments</title></head>
<body>
<form id="frmAttachments" method="post" enctype="multipart/form-data" runat="server">
<asp:Label id="ErrorMessageText" runat="server" ForeColor="Red" />
<table border="1" cellpadding="2" cellspacing="0" width="100%">
	<tr><th>File</th><th>Description</th><th>Added</th></tr>
	<asp:Repeater id="Repeater_Attachment" runat="server">
		<ItemTemplate>
			<tr>
				<td><a href="<%# applicationPath %>/Issue/AttachmentDownload.aspx?attachmentid=<%# DataBinder.Eval(Container.DataItem, "AttachmentId") %>" target="_blank"><%# DataBinder.Eval(Container.DataItem, "FileName") %></a> <asp:PlaceHolder runat="server" Visible='<%# Request.QueryString["state"] == "edit" %>'><a href="#" onclick="document.getElementById('strDeletedAttachmentId').value += '<%# DataBinder.Eval(Container.DataItem, "AttachmentId") %>,'; this.parentNode.parentNode.style.display = 'none'; return false;">Remove</a></asp:PlaceHolder></td>
				<td><%# DataBinder.Eval(Container.DataItem, "Description") %></td>
				<td><%# DataBinder.Eval(Container.DataItem, "CreatedDate") %></td>
			</tr>
		</ItemTemplate>
	</asp:Repeater>
</table>
<table id="IssueAttachmentTable" runat="server" border="0" cellpadding="2" cellspacing="0">
	<tr id="controlRow" runat="server">
		<td>File: <input type="file" id="fileAttachment" runat="server" /></td>
		<td>Description: <asp:TextBox id="txt_Description" runat="server" /></td>
		<td><input type="submit" id="btnUpload" runat="server" value="Upload" onserverclick="submit_ServerClick" onclick="document.getElementById('UploadState').value = '1';" /></td>
	</tr>
</table>
<input type="hidden" id="strAttachmentId" runat="server" />
<input type="hidden" id="UploadState" runat="server" value="0" />
<input type="hidden" id="strDeletedAttachmentId" />
</form>
</body>
</html>

<%@ Control Language="c#" Inherits="Dynamsoft.ITA.WebControls.AttachmentControl" AutoEventWireup="false" %>
<iframe id="ITA_AttachmentFrame" src="../UserControls/IFrameForAttachments.aspx?issueid=<%=lCurrentIssueId%>&amp;state=<%=State%>" width="100%" height="200" frameborder="0"></iframe>
<script type="text/javascript">
// A field of the attachment list page in the frame, or null while that page is not there.
function _ITA_AttachmentControl_GetFrameField(strId)
{
	try
	{
		var objDocument = document.getElementById("ITA_AttachmentFrame").contentWindow.document;
		return objDocument.getElementById(strId);
	}
	catch (e)
	{
		return null;
	}
}
// The ids of the attachments uploaded on this form, comma separated ("" when none).
function GetInsertedAttachmentIDs()
{
	var objIds = _ITA_AttachmentControl_GetFrameField("strAttachmentId");
	return objIds ? objIds.value.replace(/,+$/, "") : "";
}
// The ids of the attachments removed on this form, comma separated ("" when none).
function GetDeletedAttachmentIDs()
{
	var objIds = _ITA_AttachmentControl_GetFrameField("strDeletedAttachmentId");
	return objIds ? objIds.value.replace(/,+$/, "") : "";
}
// An upload still running holds the save back.
function _ITA_AttachmentControl_CheckWhenSubmit()
{
	var objState = _ITA_AttachmentControl_GetFrameField("UploadState");
	if (objState && objState.value == "1")
	{
		alert("Please wait until the attachment has been uploaded.");
		return false;
	}
	return true;
}
</script>

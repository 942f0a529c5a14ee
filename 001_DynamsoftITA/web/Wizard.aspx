<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Wizard" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<html>
<head>
<ita:HtmlHead id="ucHtmlHead" runat="server" />
<script type="text/javascript">
// Values go to the server as base64 of their UTF-8 text (Common.DecodeValueInXml).
function encodeValue(s) { return encodeURIComponent(btoa(unescape(encodeURIComponent(s)))); }
function ajax(body) {
	var x = new XMLHttpRequest();
	x.open('POST', '<%=Path%>/UserControls/AjaxFunctions.aspx', false);
	x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	x.send(body);
	return x.responseText;
}
function selectedText(id) {
	var s = document.getElementById(id);
	return s == null ? null : s.options[s.selectedIndex].text;
}
// Saves the wizard, clears the first-login flag, then lets the postback go on to Home.aspx.
function Finish() {
	var pwd = document.getElementById('txtNewPassword').value;
	if (pwd == '' || pwd != document.getElementById('txtConfirmPassword').value) {
		alert('Enter the new password twice.');
		return false;
	}
	var type = 0, radios = document.getElementsByName('CreateProjectType');
	for (var i = 0; i < radios.length; i++) if (radios[i].checked) type = radios[i].value;
	var tz = selectedText('ddlTimeZone');
	var r = ajax('ITA_AjaxMethod=SaveStartupWizardInfo'
		+ '&NewPassword=' + encodeValue(pwd)
		+ '&TimeZone=' + encodeValue(tz == null ? 'GMT' : tz)
		+ '&DateFormat=' + encodeValue(selectedText('ddlDateFormat'))
		+ '&TimeFormat=' + encodeValue(selectedText('ddlTimeFormat'))
		+ '&NewProjectName=' + encodeValue(document.getElementById('txtNewProjectName').value)
		+ '&CreateProjectType=' + type);
	if (r.indexOf('OK!') != 0) { alert(r); return false; }
	r = ajax('ITA_AjaxMethod=SetFirstLoginFalse');
	if (r.indexOf('OK!') != 0) { alert(r); return false; }
	return true;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" IsSimple="true" />
<h3>Startup wizard</h3>
<table border="0" cellpadding="4" cellspacing="0">
<tr><td colspan="2"><b>1. Administrator password</b></td></tr>
<tr><td>New password:</td><td><input type="password" id="txtNewPassword" /></td></tr>
<tr><td>Confirm password:</td><td><input type="password" id="txtConfirmPassword" /></td></tr>
<tr><td colspan="2"><b>2. Time and date</b> <a id="Timezone_HelpLink" href="Help/index.htm?Page=110" target="_blank">Help</a></td></tr>
<tr><td>Time zone:</td><td><asp:DropDownList id="ddlTimeZone" runat="server" /></td></tr>
<tr><td>Date format:</td><td><asp:DropDownList id="ddlDateFormat" runat="server" /></td></tr>
<tr><td>Time format:</td><td><asp:DropDownList id="ddlTimeFormat" runat="server" /></td></tr>
<tr><td colspan="2"><b>3. First project</b> <a id="DefaultProjectTemplate_HelpLink" href="Help/index.htm?Page=154" target="_blank">Help</a></td></tr>
<tr><td colspan="2">
<input type="radio" name="CreateProjectType" id="radAgile" value="1" checked="checked" /><label for="radAgile">Create a project from the Agile template</label><br />
<input type="radio" name="CreateProjectType" id="radTeam" value="2" /><label for="radTeam">Create a project from the Team template</label><br />
<input type="radio" name="CreateProjectType" id="radNone" value="0" /><label for="radNone">Do not create a project</label>
</td></tr>
<tr><td>Project name:</td><td><input type="text" id="txtNewProjectName" value="My Project" /></td></tr>
<tr><td></td><td><asp:LinkButton id="lnkFinish1" runat="server" OnClientClick="return Finish();">Finish</asp:LinkButton></td></tr>
</table>
</form>
</body>
</html>

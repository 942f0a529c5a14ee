<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.ProjectAdd" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<%@ Register TagPrefix="ita" TagName="AdminMenu" Src="~/AdminMenu.ascx" %>
<%@ Register TagPrefix="ita" TagName="PageFooter" Src="~/PageFooter.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" />
<ita:AdminMenu id="ucAdminMenu" runat="server" />
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Name:</td><td><input type="text" id="txtProjectName" runat="server" size="50" /></td></tr>
<tr><td>Description:</td><td><textarea id="txtDescription" runat="server" rows="4" cols="50"></textarea></td></tr>
<tr><td><span id="lblProjectTemplate" runat="server">Template:</span></td>
<td><asp:DropDownList id="ddlProjectTemplate" runat="server" onchange="document.getElementById('lblTemplateDescription').innerHTML = document.getElementById('ddlProjectTemplateDescription').options[this.selectedIndex].text;" /></td></tr>
<tr id="trTemplateDescription" runat="server"><td></td>
<td><span id="lblTemplateDescription" runat="server"></span>
<asp:DropDownList id="ddlProjectTemplateDescription" runat="server" style="display:none" /></td></tr>
</table>
<span id="TemplateIntroduction" runat="server"></span>
<input type="submit" id="btnSave" runat="server" value="Save" />
<input type="submit" id="btnCancel" runat="server" value="Cancel" />
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.SystemOptions" AutoEventWireup="false" %>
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
<h3>System Options</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Attachment max size (KB):</td><td><input type="text" id="txtAttachmentMaxSize" runat="server" /></td></tr>
<tr><td><span id="lblTimeZone" runat="server">Time zone:</span></td><td><asp:DropDownList id="ddlTimeZone" runat="server" /> <asp:Label id="lblTimeFull" runat="server" /></td></tr>
<tr><td>Date format:</td><td><asp:DropDownList id="ddlDateFormat" runat="server" /> <asp:Label id="lblDate" runat="server" /></td></tr>
<tr><td>Time format:</td><td><asp:DropDownList id="ddlTimeFormat" runat="server" /> <asp:Label id="lblTime" runat="server" /></td></tr>
<tr id="trTimeout" runat="server"><td><span id="lblTimeout" runat="server">Session timeout (minutes):</span></td><td><asp:TextBox id="txtTimeout" runat="server" /></td></tr>
<tr><td></td><td><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton></td></tr>
</table>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueCopy" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3>Copy Issue</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="2" cellspacing="0">
	<tr><td>Project:</td><td><asp:Label id="lbProject" runat="server" /></td></tr>
	<tr><td>Title:</td><td><asp:Label id="lbTitle" runat="server" /></td></tr>
	<tr><td>New title:</td><td><asp:TextBox id="txtTitle" runat="server" Columns="60" MaxLength="256" /></td></tr>
</table>
<p><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton></p>
</form>
</body>
</html>

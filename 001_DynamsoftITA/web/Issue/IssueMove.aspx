<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueMove" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3>Move Issue</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="2" cellspacing="0">
	<tr><td>Project:</td><td><asp:DropDownList id="ddlProject" runat="server" AutoPostBack="true" /></td></tr>
	<tr><td>Issue type:</td><td><asp:DropDownList id="ddlIssueType" runat="server" /></td></tr>
</table>
<asp:TextBox id="txtSrcIssueTypeId" runat="server" style="display:none" />
<p><asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton></p>
</form>
</body>
</html>

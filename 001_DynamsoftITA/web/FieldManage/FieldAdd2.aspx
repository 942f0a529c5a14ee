<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldAdd2" AutoEventWireup="false" %>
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
<h3>Add Field</h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<table border="0" cellpadding="3" cellspacing="0">
<tr><td>Name:</td><td><input type="text" id="txtName" runat="server" size="50" /></td></tr>
<tr><td>Type:</td><td><input type="text" id="txtType" runat="server" readonly="readonly" /></td></tr>
<tr><td><span id="lblDigitNum" runat="server">Digits:</span></td><td><asp:DropDownList id="ddlDigitNum" runat="server" /></td></tr>
<tr><td>Description:</td><td><textarea id="txtDescription" runat="server" rows="4" cols="50"></textarea></td></tr>
</table>
<asp:LinkButton id="btnSave" runat="server">Save</asp:LinkButton> <asp:LinkButton id="btnCancel" runat="server">Cancel</asp:LinkButton>
<ita:PageFooter id="ucPageFooter" runat="server" />
</form>
</body>
</html>

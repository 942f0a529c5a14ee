<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueInfo" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<html>
<head>
<ita:HtmlHead id="ucHtmlHead" runat="server" />
</head>
<body>
<form id="frmIssueInfo" runat="server">
<table width="100%" border="0" cellpadding="2" cellspacing="0">
	<tr>
		<td><asp:Label id="IssueId" runat="server"></asp:Label></td>
		<td align="right">
			<asp:HyperLink id="btnPrevious" runat="server">Previous</asp:HyperLink>
			<asp:Label id="lblIndexOfPage" runat="server"></asp:Label>
			<asp:HyperLink id="btnNext" runat="server">Next</asp:HyperLink>
		</td>
	</tr>
	<tr>
		<td colspan="2">
			<asp:LinkButton id="btnEdit" runat="server">Edit</asp:LinkButton> |
			<asp:LinkButton id="btnCopy" runat="server">Copy</asp:LinkButton> |
			<asp:LinkButton id="btnMove" runat="server">Move</asp:LinkButton> |
			<asp:LinkButton id="btnDelete" runat="server">Delete</asp:LinkButton> |
			<asp:LinkButton id="btnStartWatch" runat="server">Start Watch</asp:LinkButton> |
			<asp:LinkButton id="btnReturn" runat="server">Return</asp:LinkButton>
		</td>
	</tr>
	<tr><td colspan="2"><asp:Label id="lblErrMessage" runat="server"></asp:Label></td></tr>
	<tr><td colspan="2"><div id="divNarrowContent" runat="server"></div></td></tr>
</table>
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueListPrint" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" />
<style type="text/css" media="print">.NoPrint { display: none; }</style></head>
<body>
<form id="Form1" method="post" runat="server">
<p class="NoPrint"><a href="javascript:window.print();">Print</a>
<asp:LinkButton id="btnCancel" runat="server" OnClientClick="window.close(); return false;">Close</asp:LinkButton>
<asp:LinkButton id="btnCallBackEvent" runat="server" style="display:none" /></p>
<h3><asp:Label id="lblPageTitle" runat="server" /><asp:Label id="lblTitle" runat="server" /></h3>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<grid:ITAGrid id="grdIssue" runat="server" />
<asp:TextBox id="txtCurrentPageIndex" runat="server" style="display:none" />
<asp:TextBox id="txtSortExpression" runat="server" style="display:none" />
<asp:TextBox id="txtCurrentGridRowAndColumn" runat="server" style="display:none" />
<asp:TextBox id="checkBoxValue" runat="server" style="display:none" />
<asp:TextBox id="Key" runat="server" style="display:none" />
<asp:TextBox id="changeColumnSeatInfo" runat="server" style="display:none" />
<asp:TextBox id="RadioValue" runat="server" style="display:none" />
</form>
</body>
</html>

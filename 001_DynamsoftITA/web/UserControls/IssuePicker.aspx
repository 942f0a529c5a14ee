<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Issuepicker" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="HtmlHead" Src="~/HtmlHead.ascx" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
<html>
<head><ita:HtmlHead id="ucHtmlHead" runat="server" /></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label id="lblPageTitle" runat="server" /></h3>
<p><a id="LinkHelp" runat="server" target="_blank">Help</a></p>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<p>
<asp:Label id="lblProject" runat="server">Project</asp:Label> <asp:DropDownList id="ddlProject" runat="server" AutoPostBack="true" />
<asp:Label id="lblQueries" runat="server">Query</asp:Label> <asp:DropDownList id="ddlQueries" runat="server" AutoPostBack="true" />
</p>
<p>
<asp:Label id="lblSearchFor" runat="server">Search for</asp:Label> <input type="text" id="txtSearchContent" runat="server" />
<asp:Label id="lblIn" runat="server">in</asp:Label> <asp:DropDownList id="ddlSearchScope" runat="server" />
<input type="submit" id="btnSearch" runat="server" value="Search" />
</p>
<grid:ITAGrid id="grdIssue" runat="server" />
<asp:TextBox id="txtCurrentPageIndex" runat="server" style="display:none" />
<asp:TextBox id="txtSortExpression" runat="server" style="display:none" />
<asp:TextBox id="txtCurrentGridRowAndColumn" runat="server" style="display:none" />
<asp:TextBox id="checkBoxValue" runat="server" style="display:none" />
<asp:TextBox id="Key" runat="server" style="display:none" />
</form>
<script type="text/javascript">
// The grid's Select button (ITAGrid enumPicker column, next to a hidden "id,..." value): the row's
// issue and its title go back to the Link tab of the issue form that opened this window.
function AddItem(button)
{
	var strId = button.parentNode.getElementsByTagName("input")[0].value.split(",")[0];
	var objRow = button.parentNode.parentNode, objHeader = objRow.parentNode.rows[0], strTitle = "";
	for (var i = 0; i < objHeader.cells.length; i++)
		if (objHeader.cells[i].textContent == "Title") strTitle = objRow.cells[i].textContent;
	if (window.opener && !window.opener.closed && window.opener.ITA_LinkControl_SetAddedLink)
	{
		window.opener.ITA_LinkControl_SetAddedLink(strId, strTitle);
		window.close();
	}
}
</script>
</body>
</html>

<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.IssueMenu" AutoEventWireup="false" %>
<% InitddlProject(); InitCreateMenu(); %>
<script type="text/javascript">
var ajaxUrl = '<%=strPath%>UserControls/AjaxFunctions.aspx';
var leaves = [], hideTimer = null;
function post(body, done) {
	var x = new XMLHttpRequest();
	x.open('POST', ajaxUrl, true);
	x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	if (done) x.onload = done;
	x.send(body);
}
function appendLeaf(id, name) { leaves.push([id, name]); }
function getIEPosX(el) { return 0; }
function showMenu(id, x, y, path) {
	clearTimeout(hideTimer);
	var h = '';
	for (var i = 0; i < leaves.length; i++)
		h += ' <a href="javascript:gotoMyUrl(\'' + leaves[i][0] + '\');">' + leaves[i][1] + '</a> |';
	var m = document.getElementById('<%=menuDiv.ClientID%>');
	m.innerHTML = h;
	m.style.display = '';
}
function MoveOutMenu() {
	clearTimeout(hideTimer);
	hideTimer = setTimeout(function () { document.getElementById('<%=menuDiv.ClientID%>').style.display = 'none'; }, 2000);
}
function gotoMyUrl(id) {
	var url = '', body = '';
	switch (id) { <%=LoadIssueTypeLink%> }
	if (url == '') return;
	post(body);
	top.HomeRightFrame.HomeContentFrame.location.href = url;
}
function ChangeProject(id) {
	post('ITA_AjaxMethod=SetCurrentProject&ProjectId=' + encodeURIComponent(id), function () { window.location.reload(); });
}
function QuickSearch() {
	var v = document.getElementById('<%=txtIssueId.ClientID%>').value;
	top.HomeRightFrame.HomeContentFrame.location.href = '<%=strPath%>Issue/IssueQuickSearch.aspx?IssueId=' + encodeURIComponent(v);
	return false;
}
<%=LoadIssueType%>
</script>
<table border="0" cellpadding="2" cellspacing="0">
<tr>
<% if (isHasProject) { %>
<td nowrap>Project: <asp:DropDownList id="ddlProject" runat="server" onchange="ChangeProject(this.value);" /></td>
<%=LoadCreate%><%=LoadCreateIssueType%>
<td nowrap><span id="menuDiv" runat="server" style="display:none" onmouseover="clearTimeout(hideTimer);" onmouseout="MoveOutMenu();"></span></td>
<% } %>
<td nowrap>Issue ID: <asp:TextBox id="txtIssueId" runat="server" Columns="6" onkeypress="if (event.keyCode == 13) return QuickSearch();" />
<asp:LinkButton id="btnGo" runat="server" OnClientClick="return QuickSearch();">Go</asp:LinkButton></td>
</tr>
</table>
<div id="Test" runat="server"></div>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.HomeTree" AutoEventWireup="false" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Tree</title>
<style type="text/css">
.treeI { white-space: nowrap; }
.icon { width: 16px; height: 16px; vertical-align: middle; border: 0; }
</style>
<script type="text/javascript">
var selectedNode = null;
// Node n<id>: image n<id>i0 (plus/minus), n<id>i1 (folder), link n<id>l, children n<id>c.
function setOpen(id, open, path) {
	var node = document.getElementById('n' + id), body = document.getElementById('n' + id + 'c');
	if (node == null || body == null) return;
	body.style.display = open ? 'block' : 'none';
	node.setAttribute('open', open ? '1' : '0');
	if (node.getAttribute('hasChild') == '1') {
		document.getElementById('n' + id + 'i0').src = path + 'images/tree/' + (open ? 'Lminus.png' : 'Lplus.png');
		document.getElementById('n' + id + 'i1').src = path + 'images/tree/' + (open ? 'openfoldericon.gif' : 'foldericon.gif');
	}
}
function toggle(img, path) {
	var id = img.id.substring(1, img.id.length - 2);
	setOpen(id, document.getElementById('n' + id).getAttribute('open') != '1', path);
}
function selectNode(a) {
	if (selectedNode != null) selectedNode.style.fontWeight = '';
	a.style.fontWeight = 'bold';
	selectedNode = a;
}
function ChickTreeNode(a, url, target, path) {
	selectNode(a);
	setOpen(a.id.substring(1, a.id.length - 1), true, path);
	window.open(url, target);
}
function CheckNodeIsExist(nodeId) {
	return document.getElementById('n' + nodeId + 'l') != null;
}
// Selects a node and opens the branch down to it, without navigating.
function ChickTreeNodeByNodeId(nodeId, a, b, path, rootId) {
	var link = document.getElementById('n' + nodeId + 'l');
	if (link == null) return;
	selectNode(link);
	setOpen(nodeId, true, path);
	for (var el = link.parentNode; el != null && el.id != null; el = el.parentNode) {
		var m = /^n(.+)c$/.exec(el.id);
		if (m) setOpen(m[1], true, path);
	}
}
// Reloads the tree, then opens url in the content frame.
function Refresh(url) {
	var x = new XMLHttpRequest();
	x.open('POST', 'AjaxFunctions.aspx', true);
	x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	x.onload = function () {
		if (x.responseText.indexOf('<div') == 0) document.getElementById('litTree').innerHTML = x.responseText;
		if (url) top.HomeRightFrame.HomeContentFrame.location.href = url;
	};
	x.send('ITA_AjaxMethod=GetTree&CurrentUserId=' + encodeURIComponent(document.getElementById('txtCurrentUserId').value));
}
</script>
</head>
<body style="margin:4px">
<input type="hidden" id="txtCurrentUserId" runat="server" />
<div id="litTree" runat="server"></div>
</body>
</html>

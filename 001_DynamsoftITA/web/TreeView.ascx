<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.TreeView" AutoEventWireup="false" %>
<style type="text/css">
.treeI { white-space: nowrap; }
.icon { width: 16px; height: 16px; vertical-align: middle; border: 0; }
.selected { font-weight: bold; }
</style>
<script type="text/javascript">
// Node n<id>: image n<id>i0 (plus/minus), n<id>i1 (folder), link n<id>l, children n<id>c.
function toggle(img, path) {
	var id = img.id.substring(1, img.id.length - 2);
	var node = document.getElementById('n' + id), body = document.getElementById('n' + id + 'c');
	if (node == null || body == null || node.getAttribute('hasChild') != '1') return;
	var open = node.getAttribute('open') != '1';
	body.style.display = open ? 'block' : 'none';
	node.setAttribute('open', open ? '1' : '0');
	document.getElementById('n' + id + 'i0').src = path + 'images/tree/' + (open ? 'Lminus.png' : 'Lplus.png');
	document.getElementById('n' + id + 'i1').src = path + 'images/tree/' + (open ? 'openfoldericon.gif' : 'foldericon.gif');
}
function ChickTreeNode(a, url, target, path) {
	window.open(url, target);
}
</script>
<asp:Literal id="litTree" runat="server" EnableViewState="false" />

<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.AdminMenu" AutoEventWireup="false" %>
<script type="text/javascript">
// Each menu item is a plain link; the hover handlers it names have nothing to show.
function showMenu(id, x, y, path) {}
function getIEPosX(el) { return 0; }
function abc() {}
</script>
<table border="0" cellpadding="2" cellspacing="0"><tr><%=LoadMainMenu%></tr></table>
<div id="menuDiv" runat="server"></div><div id="Test" runat="server"></div>

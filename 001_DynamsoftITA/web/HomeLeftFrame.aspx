<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.HomeLeftFrame" AutoEventWireup="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>Navigation</title></head>
<frameset rows="24,*">
	<frame name="HomeTreeNavFrame" src="UserControls/HomeTreeNav.aspx" scrolling="no" />
	<frame name="HomeTreeFrame" src="UserControls/HomeTree.aspx" />
</frameset>
</html>

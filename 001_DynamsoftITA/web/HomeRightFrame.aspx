<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.HomeRightFrame" AutoEventWireup="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>Issue Tracking</title></head>
<frameset rows="34,*">
	<frame name="HomeCreateIssueNavFrame" src="UserControls/CreateIssueNav.aspx" scrolling="no" />
	<frame name="HomeContentFrame" src="HomeManage.aspx" />
</frameset>
</html>

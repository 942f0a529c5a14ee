<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Home" AutoEventWireup="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>Issue Tracking</title></head>
<frameset rows="40,*">
	<frame name="heading" src="UserControls/HomeHead.aspx" scrolling="no" />
	<frameset cols="<%=m_strLeftFrameWidth%>">
		<frame name="HomeLeftFrame" src="HomeLeftFrame.aspx" />
		<frame name="HomeRightFrame" src="HomeRightFrame.aspx" />
	</frameset>
</frameset>
</html>

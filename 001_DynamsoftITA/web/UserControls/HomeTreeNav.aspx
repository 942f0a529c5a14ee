<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.UserControls.HomeTreeNav" AutoEventWireup="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>Navigation</title></head>
<body style="margin:2px">
<b>Navigation</b>
<input type="hidden" id="txtCurrentUserId" runat="server" />
</body>
</html>

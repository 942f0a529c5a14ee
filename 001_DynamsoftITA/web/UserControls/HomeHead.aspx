<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.HomeHead" AutoEventWireup="false" %>
<%@ Register TagPrefix="ita" TagName="PageHeader" Src="~/PageHeader.ascx" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>Issue Tracking</title></head>
<body style="margin:2px">
<form id="Form1" method="post" runat="server">
<ita:PageHeader id="ucPageHeader" runat="server" IsHome="true" />
</form>
</body>
</html>

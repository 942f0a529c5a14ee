<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.FieldRuleRouter" AutoEventWireup="false" %>
<html>
<body>
<form id="Form1" method="post" runat="server">
<asp:TreeView id="tvwProject" runat="server" />
</form>
</body>
</html>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.DrawGraph" AutoEventWireup="false" %>
<asp:Label id="lblMessage" runat="server" />

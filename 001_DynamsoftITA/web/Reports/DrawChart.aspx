<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Reports.DrawChart" AutoEventWireup="false" %>
<%@ Register TagPrefix="zgw" Namespace="ZedGraph" Assembly="Dynamsoft.ITA" %>
<zgw:ZedGraphWeb id="webChart" runat="server" />

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web._Default" AutoEventWireup="false" %>

<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.Logout" AutoEventWireup="false" %>

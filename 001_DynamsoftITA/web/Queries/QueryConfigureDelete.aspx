<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.QueryConfigureDelete" AutoEventWireup="false" %>

<%@ Application Inherits="Dynamsoft.ITA.Web.Global" Language="C#" %>

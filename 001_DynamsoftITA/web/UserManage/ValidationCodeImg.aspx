<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.ValidationCodeImg" AutoEventWireup="false" EnableSessionState="true" %>

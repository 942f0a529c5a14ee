<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.UserControls.AttachmentDownload" AutoEventWireup="false" %>

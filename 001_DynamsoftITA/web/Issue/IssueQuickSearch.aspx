<%@ Page language="c#" Inherits="Dynamsoft.ITA.Web.IssueQuickSearch" AutoEventWireup="false" %>

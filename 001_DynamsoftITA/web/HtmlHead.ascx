<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.HtmlHead" AutoEventWireup="false" %>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Issue Tracking</title>
<style type="text/css">div.ddNavLink { display: inline-block; vertical-align: top; }</style>

<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.HtmlHead" AutoEventWireup="false" %>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Issue Tracking</title>
<style type="text/css">div.ddNavLink { display: inline-block; vertical-align: top; } a > img { min-width: 16px; min-height: 16px; border: 1px solid #888; }</style>

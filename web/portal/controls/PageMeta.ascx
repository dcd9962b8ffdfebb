<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="PageMeta.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.PageMeta" %>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<%-- the pages' relative links (ResolveClientUrl) are from the site's root, also below a path such as /search.aspx/2 --%>
<base href="<%= ResolveUrl("~/") %>" />

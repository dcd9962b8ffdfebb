<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Search.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.Search" %>
<form class="search" action="<%= ResolveUrl("~/search.aspx") %>" method="get">
    <input type="text" name="key" value="<%: SearchKey %>" placeholder="<%: Placeholder %>" size="40" />
<% if (ShowSearchButton) { %>
    <button type="submit">搜索</button>
<% } %>
<% if (ShowFetchButton) { %>
    <button type="button" onclick="location.href = '<%= ResolveUrl("~/s.aspx/") %>' + encodeURIComponent(this.form.key.value.trim());">提取</button>
<% } %>
</form>

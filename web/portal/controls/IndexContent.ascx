<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="IndexContent.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.IndexContent" %>
<%@ Import Namespace="Lanrotec.Box.Core" %>
<%@ Register Src="Search.ascx" TagPrefix="uc" TagName="Search" %>
<uc:Search ID="search" runat="server" ShowSearchButton="true" ShowFetchButton="true" />
<div class="slides">
<% foreach (var slide in Slides) { %>
    <div class="slide"><a href="<%= slide.Url %>"><b><%: slide.Title %></b></a> <%: slide.Summary %></div>
<% } %>
</div>
<h3>最新分享</h3>
<ul class="shares">
<% foreach (var s in NewShares) { %>
    <li><a href="<%= FetchCodeServiceBase.GetShareUrl(s.FetchCode) %>"><%: s.Title %></a>
        — <a href="<%= ResolveUrl("~/u-share.aspx/id-" + s.ShareUserId) %>"><%: s.ShareUser %></a> <%= s.Time.ToString("yyyy-MM-dd HH:mm") %></li>
<% } %>
</ul>
<h3>最热分享</h3>
<ul class="shares">
<% foreach (var s in HotShares) { %>
    <li><a href="<%= FetchCodeServiceBase.GetShareUrl(s.FetchCode) %>"><%: s.Title %></a>
        — <a href="<%= ResolveUrl("~/u-share.aspx/id-" + s.ShareUserId) %>"><%: s.ShareUser %></a></li>
<% } %>
</ul>
<h3>分享达人</h3>
<ol class="users">
<% foreach (var u in TopUsers) { %>
    <li><a href="<%= ResolveUrl("~/u-share.aspx/" + u.Key.LoginName) %>"><%: u.Key.NickName %></a>（<%= u.Value %> 个分享）</li>
<% } %>
</ol>

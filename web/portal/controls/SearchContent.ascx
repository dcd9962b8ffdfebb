<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="SearchContent.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.SearchContent" %>
<%@ Import Namespace="Lanrotec.Box.Core" %>
<% var shares = Query(); %>
<h3><%: SearchKey %> 共找到 <%= ShareCount %> 个分享</h3>
<ul class="shares">
<% foreach (var s in shares) { %>
    <li><a href="<%= FetchCodeServiceBase.GetShareUrl(s.FetchCode) %>"><%: s.Title %></a>
        — <a href="<%= ResolveUrl("~/u-share.aspx/id-" + s.ShareUserId) %>"><%: s.ShareUser %></a> <%= s.Time.ToString("yyyy-MM-dd HH:mm") %></li>
<% } %>
</ul>
<div class="pager">
<% if (PreviousPageUrl != null) { %><a href="<%= PreviousPageUrl %>">上一页</a><% } %>
    第 <%= PageIndex %> / <%= Math.Max(PageCount, 1) %> 页
<% if (NextPageUrl != null) { %><a href="<%= NextPageUrl %>">下一页</a><% } %>
</div>

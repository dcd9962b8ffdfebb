<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="UserShareHome.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.UserShareHome" %>
<%@ Import Namespace="Lanrotec.Box.Core" %>
<% var shares = Query(); %>
<h2><%: IsSelf ? "我" : User.NickName %>的分享（<%= UserAllShareCount %>）</h2>
<p class="sign"><%: UserSignature %></p>
<ul class="shares">
<% foreach (var s in shares) { %>
    <li><a href="<%= FetchCodeServiceBase.GetShareUrl(s.FetchCode) %>"><%: s.Title %></a> <%= s.Time.ToString("yyyy-MM-dd HH:mm") %></li>
<% } %>
</ul>
<div class="pager">
<% if (PreviousPageUrl != null) { %><a href="<%= PreviousPageUrl %>">上一页</a><% } %>
    第 <%= PageIndex %> / <%= Math.Max(PageCount, 1) %> 页
<% if (NextPageUrl != null) { %><a href="<%= NextPageUrl %>">下一页</a><% } %>
</div>

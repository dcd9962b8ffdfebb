<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Menus.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.Menus" %>
<%@ Import Namespace="Lanrotec.Box.Core" %>
<span class="menus">
    <a href="<%= ResolveUrl("~/index.aspx") %>">首页</a>
<% if (AccountState.Logined) { %>
    <%: AccountState.CurrentUserInfo.User.NickName %>
    <a href="<%= ResolveUrl("~/u-share.aspx") %>">我的分享</a>
    <a href="<%= UserSettingUrl %>">设置</a>
    <a href="<%= ResolveUrl("~/UserCenter/Logout.aspx") %>?to=<%= Server.UrlEncode(Request.RawUrl) %>">退出</a>
<% } else { %>
    <a href="<%= AccountState.GetLoginPage("CURRENT", false) %>">登录</a>
<% } %>
</span>

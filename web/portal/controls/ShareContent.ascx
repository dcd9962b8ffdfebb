<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ShareContent.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.ShareContent" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Lanrotec.Box.Core" %>
<% if (ShareCheckResult == ShareCheckResult.Success) { %>
<h2><%: Share.Title %></h2>
<p>分享人：<a href="<%= ResolveUrl("~/u-share.aspx/id-" + Share.ShareUserId) %>"><%: db.User.Where(u => u.Id == Share.ShareUserId).Select(u => u.NickName).FirstOrDefault() %></a>
    <%= Share.Time.ToString("yyyy-MM-dd HH:mm") %></p>
<p>浏览 <%= Model.BrowseCount %> · 下载 <%= Model.DownloadCount %> · 评论 <%= Model.CommentCount %> · 赞 <%= Model.PraiseCount %><%= Model.Praised ? "（已赞）" : "" %> · 转存 <%= Model.SaveToCount %>
    · <%= Model.FileCount %> 项，其中 <%= Model.FolderCount %> 个文件夹</p>
<div class="summary"><asp:Literal ID="shareSummary" runat="server" /></div>
<table class="files">
    <tr><th>名称</th><th>大小</th><th>时间</th></tr>
<% foreach (var f in db.SpaceFile.Where(f => db.ShareFile.Any(s => s.FetchCode == Share.FetchCode && s.SpaceFileId == f.Id) && (2 & f.State) == 0).OrderBy(f => f.Name)) { %>
    <tr><td><%: f.Name %></td><td><%= f.Type == (int)FileTypes.Folder ? "文件夹" : f.Size + " 字节" %></td><td><%= f.Time.ToString("yyyy-MM-dd HH:mm") %></td></tr>
<% } %>
</table>
<h3>评论</h3>
<ul class="comments">
<% foreach (var c in Comments) { %>
    <li><b><%: c.UserName %></b> <%= c.Time.ToString("yyyy-MM-dd HH:mm") %>：<%: c.Content %></li>
<% } %>
</ul>
<% } else if (ShareCheckResult == ShareCheckResult.NeedPassword) { %>
<form method="post">
    请输入提取密码：<input type="password" name="password" /> <button type="submit">提取文件</button>
</form>
<% if (Request.Form["password"] != null) { %><p class="error">提取密码错误</p><% } %>
<% } else { %>
<p class="error"><%: CheckMessage ?? "分享不存在、已失效或已过期" %></p>
<% } %>

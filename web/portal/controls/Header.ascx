<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Header.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.Header" %>
<%@ Register Src="Menus.ascx" TagPrefix="uc" TagName="Menus" %>
<div class="header">
    <a href="<%= ResolveUrl("~/index.aspx") %>"><b>Lanrotec Box 分享</b></a>
    <uc:Menus ID="menus" runat="server" />
</div>
<hr />

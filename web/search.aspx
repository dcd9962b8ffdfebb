<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SearchPage.ascx.cs" Inherits="Lanrotec.Box.Portal.SearchPage" %>
<%@ Register Src="~/portal/controls/PageMeta.ascx" TagPrefix="uc" TagName="PageMeta" %>
<%@ Register Src="~/portal/controls/Header.ascx" TagPrefix="uc" TagName="Header" %>
<%@ Register Src="~/portal/controls/Footer.ascx" TagPrefix="uc" TagName="Footer" %>
<%@ Register Src="~/portal/controls/Search.ascx" TagPrefix="uc" TagName="Search" %>
<%@ Register Src="~/portal/controls/SearchContent.ascx" TagPrefix="uc" TagName="SearchContent" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <uc:PageMeta ID="meta" runat="server" />
    <title>搜索分享 - Lanrotec Box</title>
</head>
<body>
    <uc:Header ID="header" runat="server" />
    <uc:Search ID="search" runat="server" ShowSearchButton="true" />
    <uc:SearchContent ID="searchContent" runat="server" />
    <uc:Footer ID="footer" runat="server" />
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UserShare.aspx.cs" Inherits="Lanrotec.Box.Portal.UserShare" %>
<%@ Register Src="~/portal/controls/PageMeta.ascx" TagPrefix="uc" TagName="PageMeta" %>
<%@ Register Src="~/portal/controls/Header.ascx" TagPrefix="uc" TagName="Header" %>
<%@ Register Src="~/portal/controls/Footer.ascx" TagPrefix="uc" TagName="Footer" %>
<%@ Register Src="~/portal/controls/Search.ascx" TagPrefix="uc" TagName="Search" %>
<%@ Register Src="~/portal/controls/UserShareHome.ascx" TagPrefix="uc" TagName="UserShareHome" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <uc:PageMeta ID="meta" runat="server" />
    <title>用户的分享 - Lanrotec Box</title>
</head>
<body>
    <uc:Header ID="header" runat="server" />
    <uc:Search ID="search" runat="server" ShowSearchButton="true" />
    <uc:UserShareHome ID="userHome" runat="server" />
    <uc:Footer ID="footer" runat="server" />
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SharePage.cs" Inherits="Lanrotec.Box.Portal.SharePage" %>
<%@ Register Src="~/portal/controls/PageMeta.ascx" TagPrefix="uc" TagName="PageMeta" %>
<%@ Register Src="~/portal/controls/Header.ascx" TagPrefix="uc" TagName="Header" %>
<%@ Register Src="~/portal/controls/Footer.ascx" TagPrefix="uc" TagName="Footer" %>
<%@ Register Src="~/portal/controls/ShareContent.ascx" TagPrefix="uc" TagName="ShareContent" %>
<!DOCTYPE html>
<html>
<head>
    <uc:PageMeta ID="meta" runat="server" />
    <title>分享 - Lanrotec Box</title>
</head>
<body>
    <uc:Header ID="header" runat="server" />
    <uc:ShareContent ID="share" runat="server" />
    <uc:Footer ID="footer" runat="server" />
</body>
</html>

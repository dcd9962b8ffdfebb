<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="_Index/_Default.aspx.cs" Inherits="Lanrotec.Box.Portal._Index._Default" %>
<%@ Register Src="~/portal/controls/PageMeta.ascx" TagPrefix="uc" TagName="PageMeta" %>
<%@ Register Src="~/portal/controls/Header.ascx" TagPrefix="uc" TagName="Header" %>
<%@ Register Src="~/portal/controls/Footer.ascx" TagPrefix="uc" TagName="Footer" %>
<%@ Register Src="~/portal/controls/IndexContent.ascx" TagPrefix="uc" TagName="IndexContent" %>
<!DOCTYPE html>
<html>
<head>
    <uc:PageMeta ID="meta" runat="server" />
    <title>Lanrotec Box 分享</title>
</head>
<body>
    <uc:Header ID="header" runat="server" />
    <uc:IndexContent ID="indexContent" runat="server" />
    <uc:Footer ID="footer" runat="server" />
</body>
</html>

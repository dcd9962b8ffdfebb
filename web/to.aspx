<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="To.aspx.cs" Inherits="Lanrotec.Box.Portal.To" %>
<%@ Register Src="~/portal/controls/PageMeta.ascx" TagPrefix="uc" TagName="PageMeta" %>
<%@ Register Src="~/portal/controls/Header.ascx" TagPrefix="uc" TagName="Header" %>
<%@ Register Src="~/portal/controls/Footer.ascx" TagPrefix="uc" TagName="Footer" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <uc:PageMeta ID="meta" runat="server" />
    <title>Lanrotec Box</title>
</head>
<body>
    <uc:Header ID="header" runat="server" />
    <iframe src="<%: ToUrl %>" style="width: 100%; height: 800px; border: 0"></iframe>
    <uc:Footer ID="footer" runat="server" />
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="setting.aspx.cs" Inherits="Lanrotec.Box.Portal.user.setting" %>
<!DOCTYPE html>
<html>
<head>
    <title>用户设置 - Lanrotec Box</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

<%@ Page Language="C#" %>
<%@ Register Src="~/portal/controls/PageMeta.ascx" TagPrefix="uc" TagName="PageMeta" %>
<!DOCTYPE html>
<html>
<head>
    <uc:PageMeta ID="meta" runat="server" />
    <title>登录 - Lanrotec Box</title>
</head>
<body>
    <form id="login" action="Ajax.ashx?service=SysService&amp;method=Login" method="post">
        <p>用户名 <input name="loginName" /></p>
        <p>密码 <input name="password" type="password" /></p>
        <p><button type="submit">登录</button> <span id="msg"></span></p>
    </form>
    <script>
        // 由 SysService.Login 登录：成功后回到 ReturnUrl（本站地址），否则到首页；失败时显示服务的消息
        document.getElementById("login").onsubmit = function () {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", this.action);
            xhr.onload = function () {
                var r = JSON.parse(xhr.responseText);
                if (!r.success) {
                    document.getElementById("msg").textContent = r.msg;
                    return;
                }
                var to = new URLSearchParams(location.search).get("ReturnUrl") || "";
                location.href = /^\/(?![\/\\])/.test(to) ? to : document.baseURI;
            };
            xhr.send(new URLSearchParams(new FormData(this)));
            return false;
        };
    </script>
</body>
</html>

<%@ Application Language="C#" %>
<script runat="server">
    // 程序启动：各部分登记启动时要做的事，再依次执行（Box 上下文、插件）；然后开始套接字上传与策略服务
    void Application_Start(object sender, EventArgs e)
    {
        Lanrotec.Box.Portal.Global.Application_Start();
        Lanrotec.Box.Services.Initializer.Application_Start();
        Lanrotec.Core.ApplicationModule.Start();
        Lanrotec.Box.Uploader.UploadServer.Start();
        Lanrotec.Box.Uploader.PolicyServer.Start();
    }

    void Application_End(object sender, EventArgs e)
    {
        Lanrotec.Box.Uploader.UploadServer.Stop();
        Lanrotec.Box.Uploader.PolicyServer.Stop();
    }
</script>

<%@ Application Language="C#" %>
<script runat="server">
    // 程序启动：BaseCenter 登记启动时要做的事（MyContext.Init），再执行
    void Application_Start(object sender, EventArgs e)
    {
        Lanrotec.BaseCenter.Web.Global.Application_Start();
        Lanrotec.Core.ApplicationModule.Start();
    }
</script>

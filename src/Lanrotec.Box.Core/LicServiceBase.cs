namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 授权服务的基类
    /// </summary>
    public class LicServiceBase : ServiceBase
    {
    }
}

namespace Lanrotec.Core.Web
{
    /// <summary>
    /// 标记需要读取当前请求状态的类
    /// </summary>
    public interface IRequiresRequestState
    {
    }
}

namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// 服务方法返回给客户端的结果
    /// </summary>
    public interface IActionResult
    {
    }
}

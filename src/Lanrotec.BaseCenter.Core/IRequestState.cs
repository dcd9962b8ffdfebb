using Lanrotec.BaseCenter.Data;
using Lanrotec.Core;
using Lanrotec.Core.Web;

namespace Lanrotec.BaseCenter.Core
{
    /// <summary>
    /// 处理当前请求的 BaseCenter 处理程序给服务的请求状态
    /// </summary>
    public interface IRequestState : IRequiresRequestState
    {
        SessionPerRequest SessionPerRequest { get; }

        Language BLanguage { get; }

        string CurrentUserId { get; }

        User CurrentUser { get; }

        string CurrentOrgId { get; }

        Org CurrentOrg { get; }
    }

    /// <summary>
    /// 本次请求的数据上下文
    /// </summary>
    public class SessionPerRequest
    {
        /// <summary>
        /// Every read calls MyContext.NewDB again and returns a new context. Nothing is cached
        /// here.
        /// </summary>
        public BaseDataEntities NewDBRequest
        {
            get { return MyContext.NewDB; }
        }
    }

    /// <summary>
    /// BaseCenter 插件
    /// </summary>
    public interface ILanrotecBaseCenterPlugin : Lanrotec.Core.Plugin.IPlugin
    {
        /// <summary>
        /// Instance and PluginName are the members a BaseCenter plugin adds to IPlugin.
        /// </summary>
        ILanrotecBaseCenterPlugin Instance { get; }

        string PluginName { get; }
    }
}

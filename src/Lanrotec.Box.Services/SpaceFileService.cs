using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Web;

namespace Lanrotec.Box.Services
{
    public partial class SpaceFileService : ServiceBase
    {
        // 请求参数的取值：mode=recycle 只列回收站中的，type=all 不按类型筛选，star/share=true 只列加星的/分享过的
        const string _recycle = "recycle", _all = "all", _true = "true";

        /// <summary>
        /// 移动的目标为它（或为空）时移到最上层
        /// </summary>
        const string RootId = "root";
    }
}

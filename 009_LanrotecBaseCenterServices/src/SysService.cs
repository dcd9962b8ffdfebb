using Lanrotec.Core.Ajax;
using Lanrotec.BaseCenter.Core;
using Lanrotec.Core.Utilities;
using Lanrotec.BaseCenter.Data;
using System.Runtime.CompilerServices;

namespace Lanrotec.BaseCenter.Services
{
    /// <summary>
    /// 系统接口
    /// </summary>
    public class SysService : ServiceBase
    {

        /// <summary>
        /// 网站用户初始化注册
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult RegistInit()
        {
            return null;
        }

        /// <summary>
        /// 用户注册
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult RegistUser()
        {
            return null;
        }


    }
}

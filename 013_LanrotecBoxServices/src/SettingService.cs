namespace Lanrotec.Box.Services
{
    using Core;
    using Lanrotec.Core.Ajax;

    [UseDynamicMethodInvocation]
    public class SettingService : SettingServiceBase
    {
        /// <summary>
        /// Each [MethodInvocation] member here is static and returns an ActionResult, except the
        /// result shapes noted in the other services.
        /// </summary>
        [MethodInvocation]
        public static ActionResult CreateShareResourceInRoot()
        {
            return null;
        }

        [MethodInvocation]
        public static ActionResult SettingInit()
        {
            return null;
        }

        [MethodInvocation]
        public static ActionResult Save()
        {
            return null;
        }

        [MethodInvocation]
        public static ActionResult GetAppSetting()
        {
            return null;
        }

        [MethodInvocation]
        public static ActionResult SaveAppSetting()
        {
            return null;
        }
    }
}

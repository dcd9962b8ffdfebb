/*
 * Registers a plugin with its host: the properties give its name, author, site, description and
 * key, while InitPlugin sets up the base-center context, maps remote calls under the "base" key to
 * service types, and subscribes to the box login event. After that, each box login is passed on to
 * the base-center account state. The aliases keep apart two classes both named AccountState.
 */
using Lanrotec.Core.Plugin;
using Lanrotec.BaseCenter.Core;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using BaseContext = Lanrotec.BaseCenter.Core.MyContext;
using RealAjaxService = Lanrotec.Box.Core.RealAjaxService;
using BoxAccountState = Lanrotec.Box.Core.AccountState;
using AccountState = Lanrotec.BaseCenter.Core.AccountState;

namespace Lanrotec.BaseCenter.Plugin.ForSoltaLix
{
    public class BaseCenterPlugin:ISoltaLixPlugin
    {
        #region 基本属性

        public string Name
        {
            get { return "Fly基础数据管理"; }
        }

        public string Author
        {
            get { return "plugin author(author@mail.example)"; }
        }

        public string Site
        {
            get { return "http://www.plugin-site.example"; }
        }

        public string Description
        {
            get { return "基础管理插件。"; }
        }

        #endregion


        #region ISoltaLixPlugin 成员

        public void InitPlugin()
        {
            BaseContext.Init("{lanrotec-base}");
            // The "{0}" placeholder takes the name a remote call asks for under the "base" key, so
            // a call for "Foo" resolves to FooService in the Lanrotec.BaseCenter.Services assembly.
            RealAjaxService.TypeNameFormats["base"] = "Lanrotec.BaseCenter.Services.{0}Service,Lanrotec.BaseCenter.Services";
            // Each call to InitPlugin adds another handler, so calling it twice would run LoginBy
            // twice per login.
            BoxAccountState.OnLogined += AccountState_OnLogined;
        }

        /// <summary>
        /// Passes the user id from the box login event unchanged to the base-center LoginBy.
        /// </summary>
        void AccountState_OnLogined(string userId)
        {
            AccountState.LoginBy(userId);
        }
        #endregion

        #region IPlugin 成员

        public string Key
        {
            get { return "LanrotecBaseCenter"; }
        }

        #endregion   
    }
}

/*
 * Describes the portal to the plugin host through fixed strings for its name, author, site,
 * description and key, and does nothing when initialized.
 */
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Core.Plugin;
using Lanrotec.Box.Portal.portal.controls;

namespace Lanrotec.Box.Portal.Services
{
    /// <summary>
    /// 门户插件
    /// </summary>
    public class PortalPlugin : ISoltaLixPlugin
    {
        public string Name
        {
            get { return "Lanrotec.Box网站"; }
        }

        public string Author
        {
            get { return "maker.example(contact@maker.example)"; }
        }

        public string Site
        {
            get { return "http://www.maker.example"; }
        }

        public string Description
        {
            get { return "Lanrotec.Box 分享网站。"; }
        }

        /// <summary>
        /// The body is empty, so initializing the plugin sets up no state.
        /// </summary>
        public void InitPlugin()
        {

        }

        /// <summary>
        /// Returns the constant "Portal" on every call.
        /// </summary>
        public string Key
        {
            get { return "Portal"; }
        }
    }
}

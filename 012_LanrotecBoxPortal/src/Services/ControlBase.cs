namespace Lanrotec.Box.Portal.Services
{
    using System.Web.UI;
    using Lanrotec.Box.Data;
    using Lanrotec.Box.Core;

    public class ControlBase : System.Web.UI.UserControl
    {
        public virtual BoxDataEntities NewDB
        {
            get
            {
                return BoxContext.DBBox;
            }
        }

        public virtual string UserSettingUrl
        {
            get
            {
                return ((PageBase)Page).UserSettingUrl;
            }
        }
    }
}

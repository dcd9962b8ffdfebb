using System;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 在线应用：名称、地址与打开时窗口的默认大小（OnlineAppService 用）；应用在桌面或应用库中的
    /// 链接是 Shortcuts（InfoType "APP"，InfoId 为应用）
    /// </summary>
    public partial class OnlineApp
    {
        /// <summary>
        /// Id is a string so it can match the InfoId of the Shortcuts entries that link to the app.
        /// </summary>
        public virtual string Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Url { get; set; }
        public virtual Nullable<int> WindowDefaultWidth { get; set; }
        public virtual Nullable<int> WindowDefaultHeight { get; set; }
        public virtual Nullable<bool> WindowResizeable { get; set; }
        public virtual bool IsDeleted { get; set; }
    }
}

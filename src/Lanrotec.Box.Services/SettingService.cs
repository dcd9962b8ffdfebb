/*
 * Exposes settings operations as static methods that are called through dynamic method invocation,
 * each returning an ActionResult. One method finds or creates a named shared folder directly under
 * the current organization space's root and returns its id. The system-setting pair reads seven
 * inherited setting values, and Save writes back only the ones present in the request form before
 * re-reading them through SettingInit. The app-setting pair does the same for the external URL and
 * the Office-viewer flag on MyContext.
 */
namespace Lanrotec.Box.Services
{
    using System;
    using System.Linq;
    using Core;
    using Lanrotec.Core.Ajax;
    using Lanrotec.Box.Data;

    [UseDynamicMethodInvocation]
    public class SettingService : SettingServiceBase
    {
        /// <summary>
        /// 单位空间根目录下共享资源文件夹的名称
        /// </summary>
        const string ShareResourceName = "共享资源";

        /// <summary>
        /// Each [MethodInvocation] member here is static and returns an ActionResult, except the
        /// result shapes noted in the other services.
        /// </summary>
        [MethodInvocation]
        public static ActionResult CreateShareResourceInRoot()
        {
            // 在单位空间的根目录下建共享资源文件夹，已有时返回已有的
            var space = SpaceCenter.CurrentOrgSpace;
            var rootId = space.RootDirId;
            using (var db = NewDB)
            {
                // The match needs the root as parent, the folder type and the exact name, so a
                // non-folder entry with this name does not count and a new folder is created
                // beside it.
                var folder = db.SpaceFile.FirstOrDefault(f => f.ParentId == rootId && f.Type == (int)FileTypes.Folder && f.Name == ShareResourceName);
                if (folder == null)
                {
                    // The new folder belongs to the current space and user, and its Time, Version
                    // and ContentVersion are all stamped with the current time.
                    folder = new SpaceFile { Id = IdManager.FolderId(), SpaceID = space.Id, ParentId = rootId, Name = ShareResourceName, Type = (int)FileTypes.Folder,
                        State = (int)FileState.Normal, UserId = CurrentUserId, Time = DateTime.Now, Version = DateTime.Now, ContentVersion = DateTime.Now };
                    db.SpaceFile.AddObject(folder);
                    db.SaveChanges();
                }
                // The same id shape comes back whether the folder already existed or was just
                // saved, so callers need not tell the two cases apart.
                return ActionResult.Success((object)folder.Id);
            }
        }

        /// <summary>
        /// 系统设置的当前值
        /// </summary>
        [MethodInvocation]
        public static ActionResult SettingInit()
        {
            return ActionResult.Success(new
            {
                IsAllotSpaceByRole,
                CanCreateDirByNormal,
                CanRegistUser,
                RegistUserNeedAudit,
                ModifyUserMainInfoBySelf,
                FileMaxScore,
                DelInStore
            });
        }

        /// <summary>
        /// 保存系统设置，只改表单中有的项
        /// </summary>
        [MethodInvocation]
        public static ActionResult Save()
        {
            var form = RForm;
            // A key missing from the form leaves its setting untouched: a form carrying only
            // CanRegistUser changes that one value and nothing else.
            if (form["IsAllotSpaceByRole"] != null) IsAllotSpaceByRole = form["IsAllotSpaceByRole"].ToBool(false);
            if (form["CanCreateDirByNormal"] != null) CanCreateDirByNormal = form["CanCreateDirByNormal"].ToBool(false);
            if (form["CanRegistUser"] != null) CanRegistUser = form["CanRegistUser"].ToBool(false);
            if (form["RegistUserNeedAudit"] != null) RegistUserNeedAudit = form["RegistUserNeedAudit"].ToBool(false);
            if (form["ModifyUserMainInfoBySelf"] != null) ModifyUserMainInfoBySelf = form["ModifyUserMainInfoBySelf"].ToBool(false);
            // FileMaxScore is the only numeric setting, so it is parsed with TryToInt instead of
            // ToBool.
            if (form["FileMaxScore"] != null) FileMaxScore = form["FileMaxScore"].TryToInt();
            if (form["DelInStore"] != null) DelInStore = form["DelInStore"].ToBool(false);
            // Re-reading after the writes lets the caller see the values as they now stand.
            return SettingInit();
        }

        /// <summary>
        /// 程序设置：预览用的站点地址，是否用微软 Office 在线浏览
        /// </summary>
        [MethodInvocation]
        public static ActionResult GetAppSetting()
        {
            return ActionResult.Success(new { MyContext.ExternalUrl, MyContext.UseMicrosoftOffice });
        }

        [MethodInvocation]
        public static ActionResult SaveAppSetting()
        {
            var form = RForm;
            // The URL is stored as the raw form string with no conversion or check.
            if (form["ExternalUrl"] != null) MyContext.ExternalUrl = form["ExternalUrl"];
            if (form["UseMicrosoftOffice"] != null) MyContext.UseMicrosoftOffice = form["UseMicrosoftOffice"].ToBool(false);
            return GetAppSetting();
        }
    }
}

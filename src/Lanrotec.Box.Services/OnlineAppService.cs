/*
 * Serves web-desktop requests for online apps, which are stored app records with a name, a URL and
 * a default window size, and for the shortcut rows that place those apps in folders. Each public
 * action reads its input from the request form, opens its own database context, works through the
 * private helpers, and saves before returning. Folders are themselves shortcut rows with no
 * Location, and GetFolder finds or creates them per owner. An app shows in a folder when a
 * shortcut row has that folder as Location and the app Id as InfoId.
 */
using Lanrotec.Core.Ajax;
using System;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Services
{
    public class OnlineAppService : ServiceBase
    {
        /// <summary>
        /// Creates or updates one app from the form and returns the Id it was stored under.
        /// </summary>
        public static ActionResult Save()
        {
            var app = FormApp();
            // Rejects the request with a MessageException unless the form has an Id and the
            // current user is a manager.
            An(!string.IsNullOrEmpty(app.Id) && CanManageApps, "SAVE_MUST_HAVE_ID_APP");
            try
            {
                using (var db = NewDB)
                {
                    if (CanManageApps)
                    {
                        // The last path segment before '?' replaces the form Id, and only the
                        // query string is kept as the URL: "apps/crm?mode=full" gives Id "crm" and
                        // Url "mode=full". A URL without '?' is stored whole.
                        var url = app.Url;
                        var urlSplit = url.Split('?');
                        var ids = urlSplit[0].Split('/');
                        if (ids.Length > 0) app.Id = ids.Last();
                        if (urlSplit.Length > 1) url = urlSplit[1];

                        UpdateAppLink(db, app.Id, app.Name, url, app.WindowDefaultWidth, app.WindowDefaultHeight, app.WindowResizeable);
                    }
                    else throw new InvalidOperationException();

                    db.SaveChanges();
                }
            }
            catch (MessageException appError)
            {
                // A MessageException raised inside the block keeps its own text instead of being
                // wrapped under SAVE_APP_FAILED.
                throw appError;
            }
            catch (Exception ex)
            {
                throw new MessageException("SAVE_APP_FAILED=E::" + ex.Message, ex);
            }

            // This is the Id taken from the URL, which can differ from the Id that was submitted.
            return ActionResult.Success((object)app.Id);
        }

        public static ActionResult GetById()
        {
            var id = Id;

            try
            {
                using (var db = NewDB)
                {
                    var query = from a in db.OnlineApp
                                where a.Id == id
                                select a;

                    // First throws when no app has the Id, and the catch reports that failure as
                    // GET_APPS_FLD_FAILED.
                    return ActionResult.Success(query.First());
                }
            }
            catch (Exception ex)
            {
                throw new MessageException("GET_APPS_FLD_FAILED=E::" + ex.Message, ex);
            }
        }

        public static ActionResult GetStoreInitInfo()
        {
            An(CanManageApps, "NO_ACCESS_APP_STORE");
            try
            {
                using (var db = NewDB)
                {
                    // Either lookup may create and save its folder, so the first call for a user
                    // or an org also sets up that folder.
                    string storeFldId = GetOrgOnlineAppsDirId(db);
                    string deskFldId = GetDesktopDirId(db);
                    return ActionResult.Success(new { StoreFolderId = storeFldId, DeskFolderId = deskFldId });
                }
            }
            catch (Exception ex)
            {
                throw new MessageException("APPSTORE_INIT_FAILED=E::" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the current user's "Desktop" folder, creating it on first use.
        /// </summary>
        public static string GetDesktopDirId(BoxDataEntities db)
        {
            string userId = CurrentUserId;
            var fld = GetFolder(db, userId, "APP", "Desktop");
            return fld.Id;
        }

        /// <summary>
        /// Returns the current org's app store folder, creating it on first use; it is shared by
        /// everyone in the org.
        /// </summary>
        public static string GetOrgOnlineAppsDirId(BoxDataEntities db)
        {
            string orgId = CurrentOrgId;
            var fld = GetFolder(db, orgId, "APP", FLD_ORG_ONLINE_APP_STORE);
            return fld.Id;
        }

        public static ActionResult GetDesktopData()
        {
            try
            {
                using (var db = NewDB)
                {
                    string deskFldId = GetDesktopDirId(db);
                    // Lists the apps linked from the user's desktop folder.
                    var userApps = GetFolderOnlineApps(db, deskFldId);
                    return ActionResult.Success(userApps);
                }
            }
            catch (Exception ex)
            {
                throw new MessageException("APPSTORE_INIT_FAILED=E::" + ex.Message, ex);
            }
        }

        private static OnlineApp[] GetFolderOnlineApps(BoxDataEntities db, string folderId)
        {
            // Joins the shortcuts in the folder to their apps, drops deleted apps and sorts by the
            // shortcut's name rather than the app's name, so renaming a shortcut moves it in the
            // list.
            String sql = @"
select app.""Id"",app.""Name"",app.""Url"",app.""WindowDefaultWidth"",app.""WindowDefaultHeight"",app.""WindowResizeable"",app.""IsDeleted"" from ""Shortcuts"" as link
INNER JOIN ""OnlineApp"" as app ON link.""InfoId"" = app.""Id""
where link.""Location"" = {0} and link.""InfoType"" = 'APP' and app.""IsDeleted"" = false
order by link.""Name""
";
            // ExecuteStoreQuery passes folderId as a parameter for {0}, and the selected columns
            // are mapped by name onto OnlineApp.
            var result = db.ExecuteStoreQuery<OnlineApp>(sql, folderId).ToArray();
            return result;
        }

        public static ActionResult AddToDesktopFromManage()
        {
            string Ids = ServiceBase.Ids;

            try
            {
                using (var db = NewDB)
                {
                    string orgId = CurrentOrgId;
                    string userId = CurrentUserId;
                    string deskFldId = GetDesktopDirId(db);
                    // Ids is a comma-separated list, so "a,b" becomes ["a","b"].
                    string[] idsArr = Ids.Split(',');
                    return AddAppsToFolder(db, idsArr, deskFldId);
                }
            }
            catch (Exception ex)
            {
                throw new MessageException("ADD_ONLINE_APP_TO_DESKTOP_FAILED=E::" + ex.Message, ex);
            }
        }

        public static ActionResult AppendTo()
        {
            string Ids = ServiceBase.Ids;
            // The target folder comes straight from the form, unlike AddToDesktopFromManage, which
            // always uses the desktop.
            string TargetId = RForm["targetId"];

            try
            {
                using (var db = NewDB)
                {
                    string orgId = CurrentOrgId;
                    string userId = CurrentUserId;
                    string[] idsArr = Ids.Split(',');
                    return AddAppsToFolder(db, idsArr, TargetId);
                }
            }
            catch (Exception ex)
            {
                throw new MessageException("ADD_ONLINE_APP_TO_FLD_FAILED=E::" + ex.Message, ex);
            }
        }

        internal static ActionResult AddAppsToFolder(BoxDataEntities db, String[] appIds, string folderId)
        {
            // The query returns each matching row once, so repeated Ids add one link, and unknown
            // or deleted Ids are skipped.
            var query = from item in db.OnlineApp
                        where item.IsDeleted == false && appIds.Contains(item.Id)
                        select item;
            var apps = query.ToList();
            foreach (var app in apps)
            {
                // AddLink only stages new rows, and the single SaveChanges below commits them
                // together.
                var mfile = AddLink(db, folderId, "APP", app.Id, app.Name);
            }
            db.SaveChanges();

            return ActionResult.Success();
        }

        public static ActionResult RemoveApp()
        {
            string appId = RForm["appId"];

            try
            {
                using (var db = NewDB)
                {
                    string fldId = RForm["fldId"];
                    // Only the links in the given folder are deleted; the app record and its links
                    // in other folders stay.
                    foreach (var link in db.Shortcuts.Where(l => l.Location == fldId && l.InfoType == "APP" && l.InfoId == appId).ToList())
                        db.DeleteObject(link);

                    db.SaveChanges();
                    return ActionResult.Success();
                }
            }
            catch (Exception ex)
            {
                throw new MessageException("REMOVE_APP_FAILED=E::" + ex.Message, ex);
            }
        }


        public static ActionResult RenameApp()
        {
            string appId = RForm["appId"];
            string appLnkFileId = RForm["appLnkFileId"];
            string appName = RForm["appName"];
            string appUrl = RForm["appUrl"];
            int? appWinWidth = RForm["appWinWidth"].ToInt(null);
            int? appWinHeight = RForm["appWinHeight"].ToInt(null);
            // A missing field gives null, which UpdateAppLink then stores, clearing any earlier
            // value.
            var appWinResizeable = RForm["appWinResizeable"] == null ? (bool?)null : RForm["appWinResizeable"].ToBool(false);

            try
            {
                using (var db = NewDB)
                {
                    // Uses the same URL parsing as Save, so the app Id sent in the form is
                    // replaced by the URL's last path segment.
                    var url = appUrl;
                    var urlSplit = url.Split('?');
                    var ids = urlSplit[0].Split('/');
                    if (ids.Length > 0) appId = ids.Last();
                    if (urlSplit.Length > 1) url = urlSplit[1];

                    UpdateAppLink(db, appId, appName, url, appWinWidth, appWinHeight, appWinResizeable);

                    string fileId = appLnkFileId;
                    // Renames only the one shortcut named by appLnkFileId. The app record and the
                    // shortcut are saved in one SaveChanges.
                    foreach (var link in db.Shortcuts.Where(l => l.Id == fileId && l.InfoType == "APP").ToList())
                        link.Name = appName;

                    db.SaveChanges();

                    return ActionResult.Success();
                }
            }
            catch (Exception ex)
            {
                throw new MessageException("RENAME_APP_FAILED=E::" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 单位的应用库文件夹的名称
        /// </summary>
        const string FLD_ORG_ONLINE_APP_STORE = "OnlineAppStore";

        /// <summary>
        /// 管理员才可保存应用与打开应用库
        /// </summary>
        static bool CanManageApps
        {
            // Manager rights alone decide whether Save and GetStoreInitInfo proceed.
            get { return CurrentUser.IsManager; }
        }

        /// <summary>
        /// 条件不成立时以 message 拒绝
        /// </summary>
        static void An(bool condition, string message)
        {
            // The message is passed as-is and becomes the error key seen by the caller.
            if (!condition) throw new MessageException(message);
        }

        /// <summary>
        /// 表单中的应用：Id、Name、Url 与窗口的默认大小
        /// </summary>
        static OnlineApp FormApp()
        {
            // The window width and height are null when their fields are missing.
            return new OnlineApp
            {
                Id = RForm["Id"],
                Name = RForm["Name"],
                Url = RForm["Url"],
                WindowDefaultWidth = RForm["WindowDefaultWidth"].ToInt(null),
                WindowDefaultHeight = RForm["WindowDefaultHeight"].ToInt(null),
                WindowResizeable = RForm["WindowResizeable"] == null ? (bool?)null : RForm["WindowResizeable"].ToBool(false)
            };
        }

        /// <summary>
        /// 保存应用：没有时新建
        /// </summary>
        static void UpdateAppLink(BoxDataEntities db, string id, string name, string url, int? width, int? height, bool? resizeable)
        {
            // Upserts by Id without saving. Every field is overwritten, so a null width, height or
            // resizeable flag clears the stored value.
            var app = db.OnlineApp.FirstOrDefault(a => a.Id == id);
            if (app == null)
            {
                app = new OnlineApp { Id = id };
                db.OnlineApp.AddObject(app);
            }
            app.Name = name;
            app.Url = url;
            app.WindowDefaultWidth = width;
            app.WindowDefaultHeight = height;
            app.WindowResizeable = resizeable;
        }

        /// <summary>
        /// 所有者（用户或单位）的某类文件夹（没有 Location 的快捷方式），没有时新建
        /// </summary>
        static Shortcuts GetFolder(BoxDataEntities db, string owner, string type, string name)
        {
            // A folder is matched by owner, type and name among rows with a null Location, the
            // rows that are folders and not links.
            var folder = db.Shortcuts.FirstOrDefault(f => f.Owner == owner && f.InfoType == type && f.Name == name && f.Location == null);
            if (folder == null)
            {
                folder = new Shortcuts { Id = IdManager.GeneralId(), Owner = owner, InfoType = type, Name = name };
                db.Shortcuts.AddObject(folder);
                // Saves at once so the new folder's row is stored before its Id is used and before
                // any later lookup in another context.
                db.SaveChanges();
            }
            return folder;
        }

        /// <summary>
        /// 文件夹中指向某项的链接，已有时不再加
        /// </summary>
        static Shortcuts AddLink(BoxDataEntities db, string folderId, string type, string infoId, string name)
        {
            // An existing link for the same folder, type and item is returned unchanged and keeps
            // its old name.
            var link = db.Shortcuts.FirstOrDefault(l => l.Location == folderId && l.InfoType == type && l.InfoId == infoId);
            if (link == null)
            {
                // New links are owned by the current user even when the folder belongs to the org.
                link = new Shortcuts { Id = IdManager.GeneralId(), Location = folderId, Owner = CurrentUserId, InfoType = type, InfoId = infoId, Name = name };
                db.Shortcuts.AddObject(link);
            }
            return link;
        }
    }
}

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
        public static ActionResult Save()
        {
            var app = ah.Fs<OnlineApp>();
            ff.An(() => !string.IsNullOrEmpty(app.Id) && an.app(), "SAVE_MUST_HAVE_ID_APP");
            try
            {
                using (var db = GetContext())
                {
                    if (an.app())
                    {
                        var url = app.Url;
                        var urlSplit = url.Split('?');
                        var ids = urlSplit[0].Split('/');
                        if (ids.Length > 0) app.Id = ids.Last();
                        if (urlSplit.Length > 1) url = urlSplit[1];

                        db.UpdateAppLink(app.Id, app.Name, url, app.WindowDefaultWidth, app.WindowDefaultHeight, app.WindowResizeable);
                    }
                    else throw new InvalidOperationException();

                    db.SaveChanges();
                }
            }
            catch (_m appError)
            {
                throw appError;
            }
            catch (Exception ex)
            {
                throw new _m("SAVE_APP_FAILED=E::" + ex.Message, ex);
            }

            return ActionResult.SaveSuccessResult;
        }

        public static ActionResult GetById()
        {
            var id = ah.Fs<string>();

            try
            {
                using (var db = GetContext())
                {
                    var query = from a in db.OnlineApps
                                where a.Id == id
                                select a;

                    return query.First();
                }
            }
            catch (Exception ex)
            {
                throw new _m("GET_APPS_FLD_FAILED=E::" + ex.Message, ex);
            }
        }

        public static ActionResult GetStoreInitInfo()
        {
            ff.An(() => an.storeCreation(), "NO_ACCESS_APP_STORE");
            try
            {
                using (var db = GetContext())
                {
                    string storeFldId = GetOrgOnlineAppsDirId(db);
                    string deskFldId = GetDesktopDirId(db);
                    return new { StoreFolderId = storeFldId, DeskFolderId = deskFldId };
                }
            }
            catch (Exception ex)
            {
                throw new _m("APPSTORE_INIT_FAILED=E::" + ex.Message, ex);
            }
        }

        public static string GetDesktopDirId(BoxDataEntities db)
        {
            string userId = an.user();
            var fld = _mq.IPLT(db, userId, "APP", "Desktop");
            return fld.Id;
        }

        public static string GetOrgOnlineAppsDirId(BoxDataEntities db)
        {
            string orgId = an.org();
            var fld = _mq.IPLT(db, orgId, "APP", SpaceFolder.FLD_ORG_ONLINE_APP_STORE);
            return fld.Id;
        }

        public static ActionResult GetDesktopData()
        {
            try
            {
                using (var db = GetContext())
                {
                    string deskFldId = GetDesktopDirId(db);
                    String userApps = GetFolderOnlineApps(db, deskFldId);
                    return userApps;
                }
            }
            catch (Exception ex)
            {
                throw new _m("APPSTORE_INIT_FAILED=E::" + ex.Message, ex);
            }
        }

        private static String GetFolderOnlineApps(BoxDataEntities db, string folderId)
        {
            String sql = @"
select app.[Id],app.[Name],res.[Url],app.WindowDefaultWidth,app.WindowDefaultHeight,app.WindowResizeable from [dbo].[SpaceFiles] as link
INNER JOIN [dbo].[OnlineApps] as app ON link.[SourceId] = app.[Id]
LEFT JOIN [dbo].[Resources] as res ON app.[ResourceId] = res.[Id]
where link.[FolderId] = @FolderId and link.IsLnk = 1 and link.IsFile = 1 and link.IsDel = 0 and app.[IsDeleted] = 0
order by link.[LnkName]
";
            var result = db.CreateQuery(sql, new Kv("FolderId", folderId));
            return result;
        }

        public static ActionResult AddToDesktopFromManage()
        {
            string Ids = ah.Fs<string>();

            try
            {
                using (var db = GetContext())
                {
                    string orgId = an.org();
                    string userId = an.user();
                    string deskFldId = GetDesktopDirId(db);
                    string[] idsArr = Ids.Split(',');
                    return AddAppsToFolder(db, idsArr, deskFldId);
                }
            }
            catch (Exception ex)
            {
                throw new _m("ADD_ONLINE_APP_TO_DESKTOP_FAILED=E::" + ex.Message, ex);
            }
        }

        public static ActionResult AppendTo()
        {
            string Ids = ah.Fs<string>();
            string TargetId = ah.Fs<string>();

            try
            {
                using (var db = GetContext())
                {
                    string orgId = an.org();
                    string userId = an.user();
                    string[] idsArr = Ids.Split(',');
                    return AddAppsToFolder(db, idsArr, TargetId);
                }
            }
            catch (Exception ex)
            {
                throw new _m("ADD_ONLINE_APP_TO_FLD_FAILED=E::" + ex.Message, ex);
            }
        }

        internal static ActionResult AddAppsToFolder(BoxDataEntities db, String[] appIds, string folderId)
        {
            var query = from item in db.OnlineApps
                        where item.IsDeleted == false && appIds.Contains(item.Id)
                        select item;
            var apps = query.ToList();
            foreach (var app in apps)
            {
                var mfile = _mo.sta(db, folderId, "APP", app.Id, app.Name);
            }

            return true;
        }

        public static ActionResult RemoveApp()
        {
            string appId = ah.Fs<string>();

            try
            {
                using (var db = GetContext())
                {
                    string fldId = ah.Fs<string>();
                    _mq.kKcX(db, an.user(), appId, fldId);

                    db.SaveChanges();
                    return ActionResult.RemoveSuccessResult;
                }
            }
            catch (Exception ex)
            {
                throw new _m("REMOVE_APP_FAILED=E::" + ex.Message, ex);
            }
        }


        public static ActionResult RenameApp()
        {
            string appId = ah.Fs<string>();
            string appLnkFileId = ah.Fs<string>();
            string appName = ah.Fs<string>();
            string appUrl = ah.Fs<string>();
            int? appWinWidth = ah.Fs<int?>();
            int? appWinHeight = ah.Fs<int?>();
            var appWinResizeable = ah.Fs<bool?>();

            try
            {
                using (var db = GetContext())
                {
                    var url = appUrl;
                    var urlSplit = url.Split('?');
                    var ids = urlSplit[0].Split('/');
                    if (ids.Length > 0) appId = ids.Last();
                    if (urlSplit.Length > 1) url = urlSplit[1];

                    db.UpdateAppLink(appId, appName, url, appWinWidth, appWinHeight, appWinResizeable);

                    string user = an.user();
                    string fileId = appLnkFileId;
                    string fleTy = "app";
                    string soId = _mo.KwSboJ(db, user, fileId, fleTy);
                    db.Files_upd_FileLinkName(user, fileId, appName);

                    db.SaveChanges();

                    return ActionResult.SaveSuccessResult;
                }
            }
            catch (Exception ex)
            {
                throw new _m("RENAME_APP_FAILED=E::" + ex.Message, ex);
            }
        }
    }
}

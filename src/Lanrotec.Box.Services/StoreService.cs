/*
 * Manages storage locations. PageData lists every store row. Save creates a store, or updates an
 * existing store's size, disabled flag and path. Delete removes one store. Save and Delete first
 * call AccountState.CheckManage. When a store's path changes, Save tries to move the existing
 * directory to the new location on disk before it records the new path.
 */
using System;
using System.Linq;
using System.IO;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Data.SqlTypes;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public class StoreService : ServiceBase
    {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Lanrotec.Core.Ajax.PageResult PageData() {
            using (BoxDataEntities DB = NewDB) {
                // Every store is returned with no filtering or paging, so the total equals the
                // array length.
                var list = from t in DB.Store select new { t.Id, t.Path, t.Size, t.Used, t.IsDisabled };
                var data = list.ToArray();
                int count = data.Count();
                return new Lanrotec.Core.Ajax.PageResult(count, data);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Lanrotec.Core.Ajax.ActionResult Save() {
            AccountState.CheckManage();
            var id = Id;
            // Size is parsed as a double with 0 as the default, then truncated, so 10.9 becomes
            // 10.
            long size = (long)RForm["Size"].ToDouble(0);
            // 没有路径时为空，下面的检查拒绝它
            var path = string.IsNullOrEmpty(RForm["Path"]) ? "" : RForm["Path"].TrimEnd('\\', '/') + "/";
            bool IsDisabled = RForm["IsDisabled"].ToBool(false);
            bool IsAdd = string.IsNullOrEmpty(id);
            // Returns null when the directory exists or can be created; otherwise returns a
            // failure result carrying the exception message.
            Func<ActionResult> CheckPath = () => {
                try {
                    if (!Directory.Exists(path)) {
                        MyContext.MyIOHelper.CheckDir(path, true);
                    }
                    return null;
                } catch (Exception ex) {
                    return ActionResult.Faild("路径不能使用：" + ex.Message);
                }
            };
            using (BoxDataEntities DB = NewDB) {
                string msg = null;
                if (IsAdd) {
                    var ret = CheckPath();
                    if (ret != null) {
                        return ret;
                    }
                    var store = new Lanrotec.Box.Data.Store() {
                        Id = IdManager.GeneralId(),
                        IsDisabled = IsDisabled,
                        Path = path,
                        Size = size,
                        Used = 0
                    };
                    DB.Store.AddObject(store);
                    DB.SaveChanges();
                } else {
                    // First throws when no store has this id.
                    var data = DB.Store.First(t => t.Id == id);
                    // A size of 0 or less leaves the stored size unchanged.
                    if (size > 0) {
                        data.Size = size;
                    }
                    data.IsDisabled = IsDisabled;
                    // Paths are compared ignoring case and surrounding spaces, so a change only in
                    // letter case moves nothing.
                    if (data.Path.ToLower().Trim() != path.ToLower().Trim()) {
                        var ret = CheckPath();
                        if (ret != null) {
                            return ret;
                        }
                        // CheckPath may have just created the target, so it is deleted first
                        // because Directory.Move needs a destination that does not exist.
                        try { Directory.Delete(path); Directory.Move(data.Path, path); } catch (Exception ex) {
                            msg = "存入目录已修改，但由于的文件的问题没发移动：" + ex.Message + "，系统将会新建目录进行存储。";
                            try { Directory.Move(path, data.Path); } catch { }
                        }
                        // The new path is saved even when the move failed; msg then reports it in
                        // the returned result.
                        data.Path = path;
                    }
                    DB.SaveChanges();
                }
                return ActionResult.Success(msg);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Lanrotec.Core.Ajax.ActionResult Delete() {
            AccountState.CheckManage();
            var storeId = Id;
            using (BoxDataEntities DB = NewDB) {
                var data = DB.Store.First(t => t.Id == storeId);
                // The row is deleted by query before the directory is removed, and a failure to
                // delete the directory is ignored.
                DB.Store.Delete(t => t.Id == storeId);
                try { MyContext.MyIOHelper.DeleteDir(data.Path, true); } catch { }
                return ActionResult.Success();
            }
        }
    }
}

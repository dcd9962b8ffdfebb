/*
 * Records one Log row for a user's action on an item, and does nothing when infoId or userId is
 * null or empty. When deleteNearMinutes is positive, it first deletes the newest matching row
 * inside that window and saves in its own context. A second context then builds the new row, can
 * mark older matching rows invalid, and commits both with one SaveChanges.
 */
using Lanrotec.Core;
using Lanrotec.Box.Data;
using System;
using System.Linq;
using System.Web;
using System.Data.Entity.Validation;
using System.Data.Entity;
using System.Data;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Core
{
    public class LogServiceBase : ServiceBase
    {
        public static void AddLog(string infoType, string infoId, string action, string userId, string remark, double? numValue = null, string value = null, bool onlyLastValid = false, int deleteNearMinutes = 0)
        {
            {
                if (!string.IsNullOrEmpty(infoId) && !string.IsNullOrEmpty(userId))
                {
                    // One timestamp serves as the end of the delete window and as the new row's
                    // Time.
                    var dTime = DateTime.Now;

                    // 删除距离最近的相邻操作
                    if (deleteNearMinutes > 0)
                    {
                        using (var db = new BoxDataEntities())
                        {
                            // Window length in milliseconds, e.g. 5 minutes gives 300000, so rows
                            // newer than dTime minus 5 minutes match.
                            var times = 60000 * deleteNearMinutes;

                            // A match needs the same InfoId, UserId, InfoType and Action, and only
                            // the single most recent one is removed.
                            var lg = db.Log.Where(t => t.InfoId == infoId && t.UserId == userId && t.InfoType == infoType && t.Action == action
                            && t.Time > DbFunctions.AddMilliseconds(dTime, -times)).OrderByDescending(t => t.Time).FirstOrDefault();

                            if (lg != null)
                            {
                                db.DeleteObject(lg);
                                db.SaveChanges();
                            }
                        }
                    }

                    using (var db = new BoxDataEntities())
                    {
                        var log = new Log();
                        log.Id = IdManager.GeneralId();
                        log.InfoType = infoType;
                        log.InfoId = infoId;
                        log.Action = action;
                        log.Time = dTime;
                        log.UserId = userId;
                        log.Remark = remark;
                        log.NumValue = numValue;
                        log.Value = value;
                        log.IsValid = true;

                        // 只保留最后一条有效
                        if (onlyLastValid)
                        {
                            // The old rows and the new row are written by the same SaveChanges
                            // below.
                            foreach (var old in db.Log.Where(t => t.InfoId == infoId && t.UserId == userId && t.InfoType == infoType && t.Action == action && t.IsValid))
                                old.IsValid = false;
                        }

                        db.Log.AddObject(log);

                        db.SaveChanges();
                    }
                }
            };
        }
    }
}

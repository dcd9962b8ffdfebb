/*
 * Handles web requests that manage SuperEx records, which are per-user scripts with an order, an
 * enable flag, a remark and the script text. Each method opens its own data context from NewDB and
 * reads the record id from the request parameter "id". Save reads the remaining fields from the
 * form. It creates a record owned by the current user when the id is absent or unknown. PageData
 * lists only the current user's records, sorted by Order. RenderToPage writes a stored script
 * straight into the response as JavaScript.
 */
using Lanrotec.Core.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;
using System.Web;
using Lanrotec.Core;
using System;
using System.Linq;

namespace Lanrotec.Box.Services
{
    public class SuperExService:ServiceBase
    {
        public static ActionResult Delete()
        {
            // The primary key comes from the request parameter "id", so the call deletes nothing
            // when the client omits it.
            var id = Request["id"];
            using (var db = NewDB)
            {
                // Every matching entity is marked for deletion, and all of them are written in one
                // SaveChanges.
                foreach (var se in db.SuperEx.Where(x => x.Id == id).ToList())
                    db.DeleteObject(se);
                db.SaveChanges();
            }
            return ActionResult.Success();
        }

        /// <summary>
        /// 保存当前用户的脚本：没有 id 时新建；Order、Enable、Remark、Script 取自表单
        /// </summary>
        public static ActionResult Save()
        {
            var id = Request["id"];
            using (var db = NewDB)
            {
                // An unknown id does not fail; it creates a new record with a freshly generated
                // id, so the returned id can differ from the one sent.
                var se = string.IsNullOrEmpty(id) ? null : db.SuperEx.FirstOrDefault(x => x.Id == id);
                if (se == null)
                {
                    se = new SuperEx { Id = IdManager.GeneralId(), UserId = CurrentUserId };
                    db.SuperEx.AddObject(se);
                }
                // A missing Order becomes 0 and a missing Enable becomes true; Time is restamped
                // on every save, including updates.
                se.Order = RForm["Order"].ToDouble(0);
                se.Enable = RForm["Enable"].ToBool(true);
                se.Remark = RForm["Remark"];
                se.Script = RForm["Script"];
                se.Time = DateTime.Now;
                db.SaveChanges();
                return ActionResult.Success((object)se.Id);
            }
        }

        public static ActionResult GetById()
        {
            var id = Request["id"];
            using (var db = NewDB)
            {
                // An id with no match still returns success, carrying null.
                return ActionResult.Success(db.SuperEx.FirstOrDefault(x => x.Id == id));
            }
        }

        
        /// <summary>
        /// 页面分页：当前用户的脚本，按 Order
        /// </summary>
        public static PageResult PageData()
        {
            var userId = CurrentUserId;
            using (var db = NewDB)
            {
                var q = db.SuperEx.Where(x => x.UserId == userId);
                // Start and limit are read as integers from the request when the paged query
                // runs.
                var rows = Paging.Paged(q, "Order", "asc").ToArray();
                // The total comes from the unpaged query, so the client gets the full count
                // alongside one page of rows.
                return new PageResult(q.Count(), rows);
            }
        }

       
        static string nearestLoc;

        static double personCount;

        /// <summary>
        /// 把请求的 id 的脚本写到页面
        /// </summary>
        public static void RenderToPage()
        {
            var id = Request["id"];
            SuperEx se;
            using (var db = NewDB)
                se = db.SuperEx.FirstOrDefault(x => x.Id == id);

            HttpContext.Current.Response.ContentType = "text/javascript";
            // An unknown id still answers with the JavaScript content type and an empty body.
            if (se != null)
                HttpContext.Current.Response.Write(se.Script);
        }

        /// <summary>
        /// 压力测试
        /// </summary>
        static SuperExService()
        {
            personCount = 10;
        }
    }
}

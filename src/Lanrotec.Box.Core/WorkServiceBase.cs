/*
 * Records when the people on a work item view it. Both methods resolve the current user with
 * GetUser and commit with db.SaveChanges. The creator path stamps every target row of a work, and
 * the receiver path stamps a single row.
 */
using System.Linq;
using Lanrotec.Box;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Core
{
    public class WorkServiceBase : ServiceBase
    {
        public static void SetWorkCreatorReaded(BoxDataEntities db, string workId)
        {
            User user = GetUser(db);
            var work = db.Work.SingleOrDefault(p => p.Id == workId);
            if (work == null)
                throw new MessageException("#record not find");
            // 创建人查看过各处理人的进展
            var follow = work.CreatorId == user.Id ? db.WorkTarget.Where(p => p.WorkId == workId).ToList() : null;
            if (follow == null)
                throw new MessageException("#follow not find");
            follow.ForEach(p => p.CreatorViewTime = System.DateTime.Now);
            db.SaveChanges();
        }

        public static void SetWorkReceiveReaded(BoxDataEntities db, string followId, string userId, bool setToComplete)
        {
            User user = GetUser(db);
            var follow = db.WorkTarget.FirstOrDefault(p => p.Id == followId);
            if (follow == null)
            {
                // If followId matches no target Id, it is treated as a work's FollowId, and that
                // work's target row for userId is used instead.
                var work = db.Work.FirstOrDefault(p => p.FollowId == followId && db.WorkTarget.Any(x => x.WorkId == p.Id && x.UserId == userId));
                if (work != null)
                    follow = db.WorkTarget.FirstOrDefault(p => p.WorkId == work.Id && p.UserId == userId);
            }
            // Only the logged-in user can mark their own row. Any other case returns quietly
            // without saving.
            if (follow != null && follow.UserId == user.Id)
            {
                follow.TargetViewTime = System.DateTime.Now;
                if (setToComplete)
                    follow.CompleteTime = System.DateTime.Now;
                db.SaveChanges();
            }
        }
    }
}

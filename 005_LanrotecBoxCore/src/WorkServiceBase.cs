using System.Linq;
using Lanrotec.Box;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// Marks follow records on work items as read or completed, always acting for the user returned
    /// by GetUser.
    /// </summary>
    public class WorkServiceBase : ServiceBase
    {
        public static void SetWorkCreatorReaded(BoxDataEntities db, string workId)
        {
            User user = GetUser(db);
            var work = db.Work.SingleOrDefault(p => p.Id == workId);
            if (work == null)
                throw new SoapException("#record not find");
            // SingleOrDefault throws if the current user has more than one follow on this work.
            var follow = work.Follow.SingleOrDefault(p => p.User.Id == user.Id);
            if (follow == null)
                throw new SoapException("#follow not find");
            follow.IsRead = true;
            db.SaveChanges();
        }

        /// <summary>
        /// When followId matches no record, userId is used to find a follow instead, but changes
        /// are saved only if that follow belongs to the current user; otherwise the call does
        /// nothing and raises no error.
        /// </summary>
        public static void SetWorkReceiveReaded(BoxDataEntities db, string followId, string userId, bool setToComplete)
        {
            User user = GetUser(db);
            var follow = db.Follow.FirstOrDefault(p => p.Id == followId);
            if (follow == null)
            {
                var work = db.Work.FirstOrDefault(p => p.Follow.Any(x => x.User.Id == userId));
                if (work != null)
                    follow = work.Follow.FirstOrDefault(p => p.User.Id == userId);
            }
            if (follow != null && follow.User.Id == user.Id)
            {
                follow.IsRead = true;
                if (setToComplete)
                    follow.ReceiptStatus = ReceiptStatus.Completed;
                db.SaveChanges();
            }
        }
    }
}

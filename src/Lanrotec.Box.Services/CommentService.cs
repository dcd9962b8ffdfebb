using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Linq;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public class CommentService : ServiceBase
    {
        public static ActionResult Delete()
        {
            // Deletes only when the comment id and the caller's own account id both match, so a
            // user can never remove another account's comment; the comment's log entry goes with it.
            var id = Request["c_id"];
            var userId = CurrentUserId;
            using (var db = NewDB)
            {
                var count = db.Comment.Delete(m => m.Id == id && m.UserId == userId);
                db.Log.Delete(m => m.Action == ActionTypes.Comment && m.Value == id && m.UserId == userId);
                // The affected-row count from the delete is passed along with the success
                // text.
                return ActionResult.Success("成功删除评论", count);
            }
        }
    }
}

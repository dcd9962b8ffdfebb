using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Linq;

namespace Lanrotec.Box.Services
{
    public class CommentService : ServiceBase
    {
        public static ActionResult Delete()
        {
            // Deletes only when the comment id and the caller's own account id both match, so a
            // user can never remove another account's comment; a missing c_id defaults to 0.
            Conn conn = Db.Single(Db.UpdateIf(UserInfo.IsCustomer, "pm_comments", "c_id"), "c_id");
            string query = "delete from pm_comments where c_id=@0 and a_id=@1";
            object[] parameters = new object[]
            {
                MyRequest.RequestInt("c_id", 0),
                UserInfo.AccountId()
            };
            // The affected-row count from the delete is passed to TipInfo along with the success
            // text.
            return ActionResult.TipInfo(conn.ExecuteNonQuery(query, parameters), "成功删除评论");
        }
    }
}

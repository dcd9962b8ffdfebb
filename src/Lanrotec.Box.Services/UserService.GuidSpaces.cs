/*
 * Reports the login user's space information and sets a space's storage size. GetLoginInfo runs
 * its query inside the callback given to the CheckSite result, appends name=value pairs for space,
 * size, file count, user, month and user name to httpstring, echoes that text and returns null.
 * UsersSpace only runs the same check. SetSpaceSize lets only members of one role continue,
 * chooses the capacity, and writes it with the current file count to the user's private space.
 */
using System;
using System.Linq;
using System.Web;

using Lanrotec.Core;
using Lanrotec.Core.Entity;
using Lanrotec.Core.Security;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Data;
using Lanrotec.Core.Extended;
using Lanrotec.Core.Configuration;
using Lanrotec.Core.Net;
using System.Data.Entity;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.UI;
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public class UserService : ServiceBase
    {
        
        /// <summary>
        /// 获取登录者的用户信息
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetLoginInfo()
        {
            // A missing spaceId becomes an empty string, so CheckSite and ToGuid receive non-null
            // text.
            string[] spaceIds = new string[] { GetValue("spaceId") ?? string.Empty };

            UserService.CheckSite(spaceIds[0], -1).SendResult(() =>
            {
                SpaceService service = new SpaceService();
                var spaceId = spaceIds[0].ToGuid();
                // Rows are keyed by RegisterID; ToDictionary would throw if two rows matching this
                // space id shared a registrant.
                service.Context.Set<Spaces>().Where(a => a.UserSpaceID == spaceId).Select(a => new
                {
                    a.UserSpaceID,
                    a.RegisterID,
                    a.Site//空间大小
                }).ToDictionary(a => a.RegisterID, a => a).Each(c =>
                {
                    int files = service.Context.SpaceFiles.Count(a => a.SpaceID == c.Value.UserSpaceID);

                    httpstring.Append("{0}={1}", "spaceId", c.Value.UserSpaceID);
                    httpstring.Append("{0}={1}", "spaceSite", c.Value.Site);
                    httpstring.Append("{0}={1}", "spaceFiles", files);
                    httpstring.Append("{0}={1}", "userId", c.Value.RegisterID);

                    // userFileSite repeats the space size value.
                    httpstring.Append("{0}={1}", "userFileSite", c.Value.Site);
                    // The month is not zero-padded: month 3 yields the year followed by "3", and
                    // month 11 the year followed by "11".
                    httpstring.Append("{0}={1}", "DoubleMonth", DateTime.Now.Year+""+DateTime.Now.Month);


                    var user1 = service.Context.Set<Accounts>().FirstOrDefault(a => a.RegisterID == c.Value.RegisterID);
                    if (user1 != null)
                    {
                        // userName is added only when a matching account row exists.
                        httpstring.Append("{0}={1}", "userName", user1.UserName);
                    }

                });
                
            }, false).HandlerResult();

            // The accumulated text is handed to EchoResult, and the method returns null instead of
            // an ActionResult.
            ActionResult.EchoResult(httpstring.ToString());

            return null;
        }


        public static PageResult UsersSpace()
        {
            string[] spaceIds = new string[] { GetValue("spaceId") ?? string.Empty };

            UserService.CheckSite(spaceIds[0], -1).SendResult(() =>
             {

             }).HandlerResult();

            return null;
        }



        /// <summary>
        /// 为某个空间设置相应的存储大小
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetSpaceSize()
        {
            var userId = Lanrotec.Core.AppContext.CurrentUserId;

            // The user id is appended before the role check, so it is in httpstring even when the
            // check fails.
            httpstring.Append("{0}={1}", "userId", userId);


            var roleIds = UserHelper.GetUserIdInRoleId(Guid.Empty, "30CCCA9F-4063-41DB-B5E4-CCC75530BE25");
            // A user outside the role list gets a MessageException with "#NoPass".
            if (!roleIds.Contains(userId))
                throw new MessageException("#NoPass");

            string[] spaceIds = new string[] { GetValue("spaceId") ?? string.Empty };
            // The "0" prefix turns a missing or empty value into 0, and "512" parses as 512; any
            // non-digit text throws.
            var spaceSite = long.Parse("0" + GetString("spaceSite"));//以KB为单位

            var f = ASPNETHelper.GetCookieValue("userFileSite");

            Guid registerId = Lanrotec.Core.AppContext.CurrentUserId;
            var user9 = Lanrotec.Core.AppContext.CurrentUser;
            //=========取私人网盘==========
            SpacesAll spaceall1 = ((IQueryable<SpacesAll>)(user9.GetPrivateSpace())).FirstOrDefault();
            if (spaceall1 == null)
                return ActionResult.Faild("私人网盘不存在");
            //=========取私人网盘==========
                //=========用户组取网盘容量==========
                SpaceService spaceService = new SpaceService();
                //AccountGroupRole，取到多个角色
                var mid1 = spaceService.Context.Set<AccountGroupRole>().FirstOrDefault(i => i.UserID == registerId);
                    //取得角色的网盘空间
                var groupSpace = mid1 == null ? null : UserHelper.GetGroupUserSpace(mid1.RoleID.ToString(),registerId.ToString());//角色设置的空间大小，不属于任何用户组时没有
                //=========用户组取网盘容量==========

                //当前用户内私人网盘内的文件数量
                int file1 = SpaceFileAll.CountAll(spaceall1.UserSpaceID ?? Guid.Empty);
                long updatesite = 0;
                // Example: a request of 1048576 with group capacity [2097152] stores 2097152,
                // while a request of 512, or any request when there is no group capacity, stores
                // the requested value.
                if ("1048576" == spaceSite.ToString() && groupSpace != null)
                {
                    updatesite = groupSpace[0];
                }
                else
                {
                    updatesite = spaceSite;
                }
                //私人网盘设置容量大小 并更新当前网盘文件数量
                UpdateAll(
                    a => a.UserSpaceID == spaceall1.UserSpaceID,
                    a => a.SetProperty(t => t.Site, updatesite).SetProperty(t => t.Files, file1));

            return ActionResult.RefreshResult;
        }

    }
}

/*
 * Serves the current user's account info and per-user storage quotas within the current
 * organization. GetLoginInfo builds a dynamic payload of the user, org, space usage, optional logo
 * URLs and menu folders. UsersSpace returns a keyword-filtered, paged list of the org's users with
 * each one's space size. SetSpaceSize, after a manager check, updates a user's linked space or
 * creates one with the new byte size. The two database actions each open their own NewDB context,
 * disposed when they return.
 */
using Lanrotec.Box.Data;
using System;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 用户帐号管理
    /// </summary>
    public class UserService : ServiceBase
    {
        /// <summary>
        /// 获取登录用户信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult GetLoginInfo()
        {
            User user = CurrentUser;
            Org org = AccountState.CurrentUserInfo.Org;
            var full = false;
            // GetCurrentSpace reports through the ref flag whether the space is full; the flag is
            // read again near the end.
            Space space = SpaceCenter.GetCurrentSpace(ref full);
            dynamic rv = new ExpandoObject();
            rv.User = new { Id = user.Id, NickName = user.NickName, LoginName = user.LoginName, Admin = user.IsManager };
            rv.Org = new { OrgId = org.Id, OrgName = org.Name };
            rv.Space = new { SpaceSize = space.Size, SpaceUsed = space.Used };
            rv.OrgLogo = ConfigHelper.OrgLogo;
            //企业标识/Logo
            string orgId = ConfigHelper.Get(SpaceCenter.CurrentSpaceId, ConfigName.Logo, ConfigType.SysSetting, null);
            // The Logo entry exists only when a logo setting is stored, and its icon and large
            // keys are set only if the matching file exists on disk, so clients must allow for
            // missing keys.
            if (orgId != null)
            {
                dynamic orgLogo = new ExpandoObject();
                orgLogo.orgId = orgId;
                var src = ExString.format(VirtualDir.OrgLogoIconPath, orgId);
                if (System.IO.File.Exists(WebUtils.MapPath(src)))
                    orgLogo.icon = WebUtils.ResolveUrl(src);
                src = ExString.format(VirtualDir.OrgLogoLargePath, orgId);
                if (System.IO.File.Exists(WebUtils.MapPath(src)))
                    orgLogo.large = WebUtils.ResolveUrl(src);
                rv.Logo = orgLogo;
            }//if
            //重置菜单
            rv.CustFolders = FolderService.GetFixToMenu().Data;

            // SpaceFull is added only when true, so it is absent rather than false for a space
            // with room left.
            if (full)
                rv.SpaceFull = full;
            return ActionResult<dynamic>.Success(rv);
        }//function

        /// <summary>
        /// 获取某组织的帐户及空间设置
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PageResult UsersSpace()
        {
            using (var db = NewDB)
            {
                var users = from m in db.User where m.OrgId == CurrentOrgId orderby m.NickName select m;
                IQueryable<User> filtered = users;
                // A missing key becomes empty, which skips filtering; otherwise leading and
                // trailing commas and semicolons are cut before whitespace, e.g. ", bob;" becomes
                // " bob" and then "bob".
                var key = (RForm["key"] ?? "").Trim(new[] { ',', ';' }).Trim();
                if (!string.IsNullOrEmpty(key))
                {
                    filtered = from m in filtered
                               where m.LoginName.Contains(key)
                               || m.NickName.Contains(key)
                               || m.MobilePhone.Contains(key)
                               || m.Email.Contains(key)
                               select m;
                }//if
                // Counted before paging, so the total covers every match and not just the current
                // page.
                var count = filtered.Count();//总记录数
                var result = from m in Paging.Paged(filtered, null, null)
                             select new
                             {
                                 Id = m.Id,
                                 LoginName = m.LoginName,
                                 NickName = m.NickName,
                                 SpaceSize = (long?)db.Space.FirstOrDefault(s => s.Id == db.UserSpace.FirstOrDefault(us => us.UserId == m.Id).SpaceId).Size
                             };
                return new PageResult(count, result.ToArray());
            }//using
        }//function

        /// <summary>
        /// 设置用户空间大小，以字节为单位
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult SetSpaceSize()
        {
            AccountState.CheckManage();
            var userId = RForm["UserId"] ;
            var size = (long)RForm["Size"].ToDouble(0);
            if (size <= 0)
                return ActionResult.Faild("空间大小须大于0");
            using (var db = NewDB)
            {
                var orgId = CurrentOrgId;
                // The user must belong to the caller's organization before any space is touched.
                if (!db.User.Any(u => u.Id == userId && u.OrgId == orgId))
                    return ActionResult.Faild("用户不存在");
                var space = db.Space.FirstOrDefault(s => s.Id == db.UserSpace.FirstOrDefault(m => m.UserId == userId).SpaceId);
                if (space == null)
                {
                    // With no linked space, CreateUserSpace makes one of the requested size; only
                    // the update branch saves through this context.
                    space = SpaceCenter.CreateUserSpace(userId, false, size);
                }//if
                else
                {
                    space.Size = size;
                    db.SaveChanges();
                }//if
                return ActionResult.Success((string)null, (object)null);
            }//using
        }//function
    }//class
}//namespace

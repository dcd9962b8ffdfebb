using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 文件的状态位：正常，已删除(在回收站)
    /// </summary>
    [Flags]
    public enum FileState
    {
        Normal = 1,
        Deleted = 2
    }

    /// <summary>
    /// 站点下的虚拟目录
    /// </summary>
    public static class VirtualDir
    {
        /// <summary>
        /// 组织标识的小图标与大图，{0} 为组织编号
        /// </summary>
        public const string OrgLogoIconPath = "~/upload/orglogo/{0}/icon.png";
        public const string OrgLogoLargePath = "~/upload/orglogo/{0}/large.png";
    }

    /// <summary>
    /// 空间：当前用户的个人空间与其组织的空间。请求参数 withOrg=true 时在组织空间中操作。
    /// </summary>
    public static class SpaceCenter
    {
        public static bool IsWithOrg
        {
            // Only the exact text "true" selects the organisation space. "True" or "1" use the
            // personal space.
            get { return HttpContext.Current != null && HttpContext.Current.Request["withOrg"] == "true"; }
        }

        public static Space CurrentUserSpace
        {
            get
            {
                var userId = ServiceBase.CurrentUserId;
                using (var db = MyContext.NewDB)
                {
                    // Null when the user has no space, and then CurrentUserSpaceId and
                    // CurrentSpaceId throw NullReferenceException.
                    return db.Space.FirstOrDefault(s => db.UserSpace.Any(u => u.UserId == userId && u.SpaceId == s.Id));
                }
            }
        }

        public static string CurrentUserSpaceId
        {
            get { return CurrentUserSpace.Id; }
        }

        public static Space CurrentOrgSpace
        {
            get
            {
                var orgId = ServiceBase.CurrentOrgId;
                using (var db = MyContext.NewDB)
                {
                    return db.Space.FirstOrDefault(s => db.OrgSpace.Any(o => o.OrgId == orgId && o.SpaceId == s.Id));
                }
            }
        }

        public static Space CurrentSpace
        {
            get { return IsWithOrg ? CurrentOrgSpace : CurrentUserSpace; }
        }

        public static string CurrentSpaceId
        {
            get { return CurrentSpace.Id; }
        }

        /// <summary>
        /// 当前空间，full 为已用满
        /// </summary>
        public static Space GetCurrentSpace(ref bool full)
        {
            var space = CurrentSpace;
            // Used equal to Size already counts as full.
            full = space.Used >= space.Size;
            return space;
        }

        /// <summary>
        /// 空间的根文件夹
        /// </summary>
        public static string GetRootId(BoxDataEntities db, string spaceId)
        {
            // Throws unless exactly one space has this Id.
            return db.Space.Single(s => s.Id == spaceId).RootDirId;
        }

        /// <summary>
        /// 为用户建个人空间及其根文件夹
        /// </summary>
        public static Space CreateUserSpace(string userId, bool withOrg, long size)
        {
            using (var db = MyContext.NewDB)
            {
                // The root folder's Id is whatever space.RootDirId holds right after the Space is
                // built. GetRootId later reads it back.
                var space = new Space { Id = "s0" + IdManager.GeneralId(), Size = size, Initialized = true };
                db.Space.AddObject(space);
                db.SpaceFile.AddObject(new SpaceFile { Id = space.RootDirId, SpaceID = space.Id, Name = "我的文件", Type = (int)FileTypes.Folder, State = (int)FileState.Normal,
                    UserId = userId, Time = DateTime.Now, Version = DateTime.Now, ContentVersion = DateTime.Now });
                db.UserSpace.AddObject(new UserSpace { UserId = userId, SpaceId = space.Id });
                // A single SaveChanges, so the space, the root folder and the user link are stored
                // in one transaction.
                db.SaveChanges();
                return space;
            }
        }

        /// <summary>
        /// 重新计算空间已用大小：空间中未删除的文件大小之和
        /// </summary>
        public static void UpdateSpaceUsed(string[] spaceIds)
        {
            using (var db = MyContext.NewDB)
            {
                foreach (var space in db.Space.Where(s => spaceIds.Contains(s.Id)).ToList())
                {
                    var id = space.Id;
                    // Folders are left out because their Size is already the sum of their
                    // children, and counting them would double it. The nullable cast turns a sum
                    // over no rows into null and then 0 instead of throwing.
                    space.Used = db.SpaceFile.Where(f => f.SpaceID == id && f.Type != (int)FileTypes.Folder && (f.State & (int)FileState.Deleted) == 0).Sum(f => (long?)f.Size) ?? 0;
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// 把文件放进文件夹：空间取文件夹所在的空间，超出空间大小时拒绝
        /// </summary>
        public static void Upload(string folderId, SpaceFile file)
        {
            using (var db = MyContext.NewDB)
            {
                var folder = db.SpaceFile.Single(f => f.Id == folderId);
                var space = db.Space.Single(s => s.Id == folder.SpaceID);
                // Uses the stored Used value. Example: Size 5120 MiB, Used 5000 MiB and a 200 MiB
                // file gives 5200 > 5120, which is rejected. A file that exactly fills the space
                // is allowed.
                if (space.Used + file.Size > space.Size)
                    throw new Lanrotec.Core.MessageException("空间已满");
                file.SpaceID = folder.SpaceID;
                file.ParentId = folderId;
                // State 0 has neither flag, so it is set to Normal.
                if (file.State == 0) file.State = (int)FileState.Normal;
                if (file.Time == default(DateTime)) file.Time = DateTime.Now;
                file.Version = file.ContentVersion = DateTime.Now;
                db.SpaceFile.AddObject(file);
                db.SaveChanges();
            }
            // Recomputed after the save, so the new file is counted in both the space and its
            // folders.
            UpdateSpaceUsed(new[] { file.SpaceID });
            FolderCenter.UpdateSize(folderId);
        }
    }

    /// <summary>
    /// 文件夹：固定到菜单，大小
    /// </summary>
    public static class FolderCenter
    {
        /// <summary>
        /// 空间中固定到菜单的文件夹，存在配置 (空间, IO, FolderInMenu) 中，以 , 分开
        /// </summary>
        public static List<string> GetFixToMenu(string spaceId)
        {
            // A missing setting gives an empty list.
            return (ConfigHelper.Get(spaceId, ConfigType.IO, ConfigName.FolderInMenu) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public static void ToggleFixToMenu(string folderId, string spaceId)
        {
            var ids = GetFixToMenu(spaceId);
            // Remove returns false when the Id is absent, so the same call adds or removes it.
            if (!ids.Remove(folderId)) ids.Add(folderId);
            ConfigHelper.Set(spaceId, ConfigType.IO, ConfigName.FolderInMenu, string.Join(",", ids));
        }

        /// <summary>
        /// 重新计算文件夹及其上级的大小：其下未删除项的大小之和
        /// </summary>
        public static void UpdateSize(params string[] folderIds)
        {
            using (var db = MyContext.NewDB)
            {
                // 由深到浅，子文件夹先算好
                var ids = folderIds.Where(i => i != null).SelectMany(i => DBFuns.GetFileParentIds(db, i, true, true)).Distinct().ToList();
                // Deepest first. SaveChanges on each pass matters because a parent's sum is
                // queried from the database and must see the child's new size.
                foreach (var id in ids.OrderByDescending(i => DBFuns.GetFileParentIds(db, i, true, true).Length))
                {
                    var folderId = id;
                    // Sums the direct children, files and folders alike, that are not deleted.
                    var size = db.SpaceFile.Where(f => f.ParentId == folderId && (f.State & (int)FileState.Deleted) == 0).Sum(f => (long?)f.Size) ?? 0;
                    var folder = db.SpaceFile.Single(f => f.Id == folderId);
                    folder.Size = size;
                    db.SaveChanges();
                }
            }
        }
    }
}

using System.Data.Entity;
using System.Linq;
using Lanrotec.Core;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 模型：由实体类生成，键与 Fixup 代码维护的外键/导航属性对在此声明
    /// </summary>
    public partial class BoxDataEntities
    {
        /// <summary>
        /// Built once, when the type is first used, and shared by every BoxDataEntities instance,
        /// so a change here applies to all contexts.
        /// </summary>
        private static readonly DataModel Model = new DataModel(typeof(BoxDataEntities), ConnectionString, ContainerName, b =>
        {
            // Share is keyed by its fetch code alone, so two shares can never share a code;
            // ShareFile and ShareTarget refer to it through FetchCode.
            b.Entity<Share>().HasKey(m => m.FetchCode);
            // Composite keys: a row is unique per combination, so adding the same combination
            // twice fails on save instead of creating a duplicate.
            b.Entity<SpaceFileEx>().HasKey(m => new { m.SpaceFileId, m.Type });
            b.Entity<SpaceFileRoleAuth>().HasKey(m => new { m.SpaceFileId, m.RoleId });
            b.Entity<SpaceFileUserAuth>().HasKey(m => new { m.SpaceFileId, m.UserId });
            b.Entity<SpaceFileDepartmentAuth>().HasKey(m => new { m.SpaceFileId, m.DepartmentId });
            b.Entity<UserSpace>().HasKey(m => new { m.UserId, m.SpaceId });
            b.Entity<OrgSpace>().HasKey(m => new { m.OrgId, m.SpaceId });
            b.Entity<DepartmentSpace>().HasKey(m => new { m.DepartmentId, m.SpaceId });
            b.Entity<DepartmentFolder>().HasKey(m => new { m.DepartmentId, m.FolderId });
            b.Entity<OrgSpaceSize>().HasKey(m => m.OrgId);
            b.Entity<RoleSpaceSize>().HasKey(m => new { m.RoleId, m.OrgId });
            b.Entity<Tag>().HasKey(m => new { m.SpaceId, m.TagName });
            b.Entity<TagGroup>().HasKey(m => new { m.GroupName, m.Tag });
            b.Entity<CompressionItems>().HasKey(m => new { m.CompId, m.SpaceFileId });
            b.Entity<UnCompression>().HasKey(m => m.FileId);
            // A Config entry is identified by For, Type and Name together; the same Name may
            // repeat under another For or Type.
            b.Entity<Config>().HasKey(m => new { m.For, m.Type, m.Name });
            // RootDirId is not mapped, so it is never read from or written to the database and
            // cannot be used inside LINQ to Entities queries.
            b.Entity<Space>().Ignore(m => m.RootDirId);
            // 带显示字段的查询结果（门户在查询中构造），不是实体
            b.Ignore<ShareEx>();
            b.Ignore<CommentEx>();

            // HasOptional makes the foreign key nullable: a File can exist without a Store.
            b.Entity<File>().HasOptional(m => m.fBox_Store).WithMany(m => m.fBox_File).HasForeignKey(m => m.StoreId);
            b.Entity<SpaceFile>().HasOptional(m => m.fBox_File).WithMany(m => m.fBox_SpaceFile).HasForeignKey(m => m.FileId);
            b.Entity<SpaceFile>().HasOptional(m => m.fBox_Space).WithMany(m => m.fBox_SpaceFile).HasForeignKey(m => m.SpaceID);
            // Self reference: ParentId points to another SpaceFile, forming the folder tree; a
            // null ParentId is a top-level entry.
            b.Entity<SpaceFile>().HasOptional(m => m.fBox_SpaceFile2).WithMany(m => m.fBox_SpaceFile1).HasForeignKey(m => m.ParentId);
            // Required: a SpaceFileEx cannot exist without its SpaceFile, and that same
            // SpaceFileId is part of its key.
            b.Entity<SpaceFileEx>().HasRequired(m => m.fBox_SpaceFile).WithMany(m => m.fBox_SpaceFileEx).HasForeignKey(m => m.SpaceFileId);
            b.Entity<SpaceFileRoleAuth>().HasRequired(m => m.fBox_SpaceFile).WithMany(m => m.fBox_SpaceFileRoleAuth).HasForeignKey(m => m.SpaceFileId);
            b.Entity<SpaceFileUserAuth>().HasRequired(m => m.fBox_SpaceFile).WithMany(m => m.fBox_SpaceFileUserAuth).HasForeignKey(m => m.SpaceFileId);
            b.Entity<DepartmentFolder>().HasRequired(m => m.fBox_SpaceFile).WithMany(m => m.fBox_DepartmentFolder).HasForeignKey(m => m.FolderId);
            b.Entity<FetchCode>().HasOptional(m => m.fBox_SpaceFile).WithMany(m => m.fBox_FetchCode).HasForeignKey(m => m.SpaceFileId);
            b.Entity<UserSpace>().HasRequired(m => m.fBox_Space).WithMany(m => m.fBox_UserSpace).HasForeignKey(m => m.SpaceId);
            b.Entity<OrgSpace>().HasRequired(m => m.fBox_Space).WithMany(m => m.fBox_OrgSpace).HasForeignKey(m => m.SpaceId);
            b.Entity<DepartmentSpace>().HasRequired(m => m.fBox_Space).WithMany(m => m.fBox_DepartmentSpace).HasForeignKey(m => m.SpaceId);
            // One-to-one with no foreign-key property: the ShareFile's primary key is also its
            // link to the Share.
            b.Entity<ShareFile>().HasRequired(m => m.fBox_Share).WithOptional(m => m.fBox_ShareFile);
            // A second, many-side link to Share through the FetchCode column, separate from the
            // one-to-one above.
            b.Entity<ShareFile>().HasOptional(m => m.fBox_Share_1).WithMany(m => m.fBox_ShareFile_1).HasForeignKey(m => m.FetchCode);
            b.Entity<ShareFile>().HasOptional(m => m.fBox_SpaceFile).WithMany(m => m.fBox_ShareFile).HasForeignKey(m => m.SpaceFileId);
            b.Entity<ShareTarget>().HasOptional(m => m.fBox_Share).WithMany(m => m.fBox_ShareTarget).HasForeignKey(m => m.FetchCode);
            b.Entity<WorkTarget>().HasOptional(m => m.fBox_Work).WithMany(m => m.fBox_WorkTarget).HasForeignKey(m => m.WorkId);
            b.Entity<WorkAttachment>().HasOptional(m => m.fBox_Work).WithMany(m => m.fBox_WorkAttachment).HasForeignKey(m => m.WorkId);
            b.Entity<WorkAttachment>().HasOptional(m => m.fBox_SpaceFile).WithMany(m => m.fBox_WorkAttachment).HasForeignKey(m => m.FileId);
            b.Entity<CompressionItems>().HasRequired(m => m.fBox_Compression).WithMany(m => m.fBox_CompressionItems).HasForeignKey(m => m.CompId);
            // Org, Department and Module each form a tree through ParentId.
            b.Entity<Org>().HasOptional(m => m.lanrotec_Org2).WithMany(m => m.lanrotec_Org1).HasForeignKey(m => m.ParentId);
            b.Entity<Department>().HasOptional(m => m.lanrotec_Org).WithMany(m => m.lanrotec_Department).HasForeignKey(m => m.OrgId);
            b.Entity<Department>().HasOptional(m => m.lanrotec_Department2).WithMany(m => m.lanrotec_Department1).HasForeignKey(m => m.ParentId);
            b.Entity<Role>().HasOptional(m => m.lanrotec_Org).WithMany(m => m.lanrotec_Role).HasForeignKey(m => m.OrgId);
            b.Entity<UserRole>().HasOptional(m => m.lanrotec_Role).WithMany(m => m.lanrotec_UserRole).HasForeignKey(m => m.RoleId);
            b.Entity<Module>().HasOptional(m => m.lanrotec_Plugin).WithMany(m => m.lanrotec_Module).HasForeignKey(m => m.PluginId);
            b.Entity<Module>().HasOptional(m => m.lanrotec_Module2).WithMany(m => m.lanrotec_Module1).HasForeignKey(m => m.ParentId);
            b.Entity<Function>().HasOptional(m => m.lanrotec_Module).WithMany(m => m.lanrotec_Function).HasForeignKey(m => m.ModuleId);
            b.Entity<RoleFunction>().HasOptional(m => m.lanrotec_Role).WithMany(m => m.lanrotec_RoleFunction).HasForeignKey(m => m.RoleId);
            b.Entity<RoleFunction>().HasOptional(m => m.lanrotec_Function).WithMany(m => m.lanrotec_RoleFunction).HasForeignKey(m => m.FunctionId);
            b.Entity<RoleModule>().HasOptional(m => m.lanrotec_Role).WithMany(m => m.lanrotec_RoleModule).HasForeignKey(m => m.RoleId);
            b.Entity<RoleModule>().HasOptional(m => m.lanrotec_Module).WithMany(m => m.lanrotec_RoleModule).HasForeignKey(m => m.ModuleId);
            b.Entity<RolePlugin>().HasOptional(m => m.lanrotec_Role).WithMany(m => m.lanrotec_RolePlugin).HasForeignKey(m => m.RoleId);
            b.Entity<RolePlugin>().HasOptional(m => m.lanrotec_Plugin).WithMany(m => m.lanrotec_RolePlugin).HasForeignKey(m => m.PluginId);
        });

        /// <summary>
        /// 程序启动时调用：建缺少的表与列（本模型与 scripts 中其他模型的建表脚本，如
        /// BaseDataEntities.CreateDatabaseScript()），新库（还没有 SpaceFile 表）再导入初始数据 seedFile。
        /// </summary>
        public static void InitDatabase(string seedFile, params string[] scripts)
        {
            using (var db = new BoxDataEntities())
            {
                // Checked before any script runs, because after the next line SpaceFile always
                // exists and the database would no longer look new; the cast to int lets the count
                // map to ExecuteStoreQuery<int>.
                var fresh = db.ExecuteStoreQuery<int>("SELECT count(*)::int FROM pg_tables WHERE tablename = {0}", "SpaceFile").First() == 0;
                // Runs on every start, existing databases included.
                db.ExecuteStoreCommand(db.CreateDatabaseScript());
                // Extra scripts run in the given order, after this model's script, so they may
                // rely on its tables.
                foreach (var script in scripts) db.ExecuteStoreCommand(script);
                // The seed file is read only for a fresh database; on an existing database a
                // missing seed file goes unnoticed.
                if (fresh) db.ExecuteStoreCommand(System.IO.File.ReadAllText(seedFile));
            }
        }
    }
}

using System.Data.Entity;
using Lanrotec.Core;

namespace Lanrotec.BaseCenter.Data
{
    /// <summary>
    /// 模型：由实体类生成，键与 Fixup 代码维护的外键/导航属性对在此声明
    /// </summary>
    public partial class BaseDataEntities
    {
        /// <summary>
        /// Built once per AppDomain as a static readonly field. Relations left out here are not
        /// known to the model.
        /// </summary>
        private static readonly DataModel Model = new DataModel(typeof(BaseDataEntities), ConnectionString, ContainerName, b =>
        {
            // Config has a composite key, so two rows may share a Name as long as For or Type
            // differ.
            b.Entity<Config>().HasKey(m => new { m.For, m.Type, m.Name });

            // Org, Department and Module form trees through ParentId. Every relation is optional,
            // so a null foreign key means top level or unattached.
            b.Entity<Org>().HasOptional(m => m.lanrotec_Org2).WithMany(m => m.lanrotec_Org1).HasForeignKey(m => m.ParentId);
            b.Entity<Department>().HasOptional(m => m.lanrotec_Org).WithMany(m => m.lanrotec_Department).HasForeignKey(m => m.OrgId);
            b.Entity<Department>().HasOptional(m => m.lanrotec_Department2).WithMany(m => m.lanrotec_Department1).HasForeignKey(m => m.ParentId);
            b.Entity<User>().HasOptional(m => m.lanrotec_Org).WithMany(m => m.lanrotec_User).HasForeignKey(m => m.OrgId);
            b.Entity<User>().HasOptional(m => m.lanrotec_Department).WithMany(m => m.lanrotec_User).HasForeignKey(m => m.DepartmentId);
            b.Entity<Role>().HasOptional(m => m.lanrotec_Org).WithMany(m => m.lanrotec_Role).HasForeignKey(m => m.OrgId);
            // UserRole and RoleFunction link user to role to function. AccountInfo.Load walks this
            // chain to build Authority.
            b.Entity<UserRole>().HasOptional(m => m.lanrotec_User).WithMany(m => m.lanrotec_UserRole).HasForeignKey(m => m.UserId);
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
    }
}

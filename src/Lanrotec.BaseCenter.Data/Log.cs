/*
 * Plain entity for one user-action log row: all simple settable columns, with no navigation
 * properties or fixup.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// 用户操作日志
    /// </summary>
    public class Log
    {
        #region Primitive Properties
        
        /// <summary>
        /// Set by the caller; nothing in this class generates it.
        /// </summary>
        public virtual global::System.String Id
        {
            get;
            set;
        }
    
        /// <summary>
        /// Plain string with no navigation to User, so nothing here keeps it in step with a User
        /// row.
        /// </summary>
        public virtual global::System.String UserId
        {
            get;
            set;
        }
    
        /// <summary>
        /// 操作的数据类型（如用户、部门机构、角色、功能、模块、插件等，不确定类型时空），参考AcmCenter.Data.InfoTypes（定义在里面）
        /// </summary>
        public virtual global::System.String InfoType
        {
            get;
            set;
        }
    
        /// <summary>
        /// 日志所记录的操作的数据ID（如用户ID、组织机构ID等，不确定时为空，为空可以通过InfoValue或Remark来保存）
        /// </summary>
        public virtual global::System.String InfoId
        {
            get;
            set;
        }
    
        /// <summary>
        /// 事件的描述
        /// </summary>
        public virtual global::System.String Action
        {
            get;
            set;
        }
    
        /// <summary>
        /// 日志所记录的操作的数据的值
        /// </summary>
        public virtual global::System.String Value
        {
            get;
            set;
        }
    
        /// <summary>
        /// Non-nullable, so a Log built without setting Time holds DateTime.MinValue.
        /// </summary>
        public virtual global::System.DateTime Time
        {
            get;
            set;
        }
    
        /// <summary>
        /// 来源
        /// </summary>
        public virtual global::System.String Referer
        {
            get;
            set;
        }
    
        /// <summary>
        /// Stored as free text; no format is checked here.
        /// </summary>
        public virtual global::System.String IP
        {
            get;
            set;
        }
    
        public virtual global::System.String Remark
        {
            get;
            set;
        }
    
        /// <summary>
        /// 数值，当需要统计分析日志的数值时使用
        /// </summary>
        public virtual Nullable<global::System.Double> NumValue
        {
            // Null when the entry has no figure to count, so statistics must handle a missing
            // value.
            get;
            set;
        }
    
        /// <summary>
        /// 指示该日志记录是否能用于报表输出或统计，避免重复统计
        /// </summary>
        public virtual global::System.Boolean IsValid
        {
            // A new Log starts with false here, so it is not counted for reports until it is set
            // to true.
            get;
            set;
        }

        #endregion

    }
}

/*
 * Plain entity for one configuration row: four string columns and two timestamps, all settable,
 * with no navigation properties or fixup logic.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// 系统配置
    /// </summary>
    public class Config
    {
        #region Primitive Properties
        
        public virtual global::System.String For
        {
            get;
            set;
        }
    
        public virtual global::System.String Type
        {
            get;
            set;
        }
    
        public virtual global::System.String Name
        {
            get;
            set;
        }
    
        public virtual global::System.String Value
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a row may carry no creation or update time; readers must check HasValue
        /// before using either.
        /// </summary>
        public virtual global::System.Nullable<global::System.DateTime> CreateTime
        {
            get;
            set;
        }

        public virtual global::System.Nullable<global::System.DateTime> LastUpdateTime
        {
            get;
            set;
        }

        #endregion

    }
}

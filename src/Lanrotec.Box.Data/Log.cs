/*
 * Holds one log record as plain virtual auto-properties, with no validation, defaults or links to
 * other entities, so every member can be read and set freely.
 */
using System;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 日志。
    /// </summary>
    public class Log
    {
        #region 主属性

        public virtual string Id
        {
            get;
            set;
        }

        public virtual string UserId
        {
            get;
            set;
        }

        public virtual string InfoType
        {
            get;
            set;
        }

        public virtual string InfoId
        {
            get;
            set;
        }

        /// <summary>
        /// 操作。比如 create,modify,delete
        /// </summary>
        public virtual string Action
        {
            get;
            set;
        }

        public virtual string Value
        {
            get;
            set;
        }

        public virtual DateTime Time
        {
            get;
            set;
        }

        /// <summary>
        /// 引用，比如是通过哪个Url访问的。
        /// </summary>
        public virtual string Referer
        {
            get;
            set;
        }

        public virtual string IP
        {
            get;
            set;
        }

        public virtual string Remark
        {
            get;
            set;
        }

        /// <summary>
        /// NumValue is nullable, so a record can carry no numeric value at all; nothing here keeps
        /// it in step with the string Value.
        /// </summary>
        public virtual Nullable<double> NumValue
        {
            get;
            set;
        }

        /// <summary>
        /// A plain flag that is false for a new instance; no code here sets or reads it.
        /// </summary>
        public virtual bool IsValid
        {
            get;
            set;
        }
    
        #endregion

    }
}

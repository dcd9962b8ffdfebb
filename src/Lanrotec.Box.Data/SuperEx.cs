/*
 * Maps a row with a UserId, a double Order, an Enable flag, a Time, a Remark and a Script text,
 * all as plain auto-properties.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class SuperEx
    {
       
	
        #region Primitive Properties
    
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
    
        /// <summary>
        /// A double rather than an integer, so a value can sit between two existing ones, for
        /// example 1.5 between 1 and 2.
        /// </summary>
        public virtual double Order
        {
            get;
            set;
        }
    
        public virtual bool Enable
        {
            get;
            set;
        }
    
        public virtual global::System.DateTime Time
        {
            get;
            set;
        }
    
        public virtual string Remark
        {
            get;
            set;
        }
    
        public virtual string Script
        {
            get;
            set;
        }

        #endregion

    }
}

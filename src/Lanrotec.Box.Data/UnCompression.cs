/*
 * Maps an extraction row with the FileId, the user, a ToPath, two timestamps, compressed and
 * uncompressed sizes, a Password, an integer progress and a message. Every member is a plain
 * auto-property, so no value is checked or derived on set.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class UnCompression
    {
        #region Primitive Properties
    
        public virtual string FileId
        {
            get;
            set;
        }
    
        public virtual string UnCompressionUserId
        {
            get;
            set;
        }
    
        public virtual string ToPath
        {
            get;
            set;
        }
    
        /// <summary>
        /// This and LastReadTime are non-nullable DateTime values, so they hold DateTime.MinValue
        /// until they are set.
        /// </summary>
        public virtual global::System.DateTime UnCompressionTime
        {
            get;
            set;
        }
    
        public virtual global::System.DateTime LastReadTime
        {
            get;
            set;
        }
    
        public virtual long CompressionSize
        {
            get;
            set;
        }
    
        public virtual long UnCompressionSize
        {
            get;
            set;
        }
    
        public virtual string Password
        {
            get;
            set;
        }
    
        public virtual int UnCompressionProgress
        {
            get;
            set;
        }
    
        public virtual string Msg
        {
            get;
            set;
        }

        #endregion

    }
}

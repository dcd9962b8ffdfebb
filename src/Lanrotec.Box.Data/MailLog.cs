/*
 * Maps a mail log row holding the user, a type, a recipient emails string, subject, body and time
 * as plain auto-properties, so values are stored exactly as assigned.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class MailLog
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
    
        public virtual string Type
        {
            get;
            set;
        }
    
        public virtual string Emails
        {
            get;
            set;
        }
    
        public virtual string Subject
        {
            get;
            set;
        }
    
        public virtual string Body
        {
            get;
            set;
        }
    
        /// <summary>
        /// A non-nullable DateTime, so an unset Time holds DateTime.MinValue rather than null.
        /// </summary>
        public virtual global::System.DateTime Time
        {
            get;
            set;
        }

        #endregion

    }
}

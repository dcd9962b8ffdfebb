/*
 * A plain entity for one text-message record. It holds the user, the recipient numbers and their
 * description, the content, the requesting Ip and Referer, the message counts, and the creation,
 * submit and send times with a result string.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
namespace Lanrotec.Box.Data
{
    public class SMS
    {
        public virtual string Id { get; set; }
        public virtual string UserId { get; set; }
        public virtual string ToNumbers { get; set; }
        public virtual string Content { get; set; }
        public virtual int UseMsgCount { get; set; }
        /// <summary>
        /// This is nullable, unlike UseMsgCount, so a record can be stored without it.
        /// </summary>
        public virtual Nullable<int> ActualSpendMsgCount { get; set; }
        public virtual string Ip { get; set; }
        public virtual string Referer { get; set; }
        public virtual DateTime CreateTime { get; set; }
        public virtual Nullable<DateTime> SubmitTime { get; set; }
        public virtual Nullable<DateTime> SendTime { get; set; }
        public virtual string Result { get; set; }
        public virtual string NumbersDesc { get; set; }
    
    }
}

/*
 * Plain record of one share visit, with its fetch code, numeric type, time, visiting user, referer
 * and IP, and no logic of its own.
 */
namespace Lanrotec.Box.Data
{
    using System;
    
    public class ShareVisitLog
    {
        public virtual string Id { get; set; }
        public virtual string FetchCode { get; set; }
        public virtual int Type { get; set; }
        public virtual System.DateTime Time { get; set; }
        public virtual string VisitUserId { get; set; }
        public virtual string Referer { get; set; }
        public virtual string IP { get; set; }
    }
}

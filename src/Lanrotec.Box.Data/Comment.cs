/*
 * Holds one comment record as plain settable properties with no logic or checks of its own.
 * FollowId, InfoType, InfoId and UserId are bare strings, so nothing here checks that they refer
 * to existing rows. Every property is virtual, so a derived type can override any of them.
 */
using System;

namespace Lanrotec.Box.Data
{
    public class Comment
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string FollowId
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
    
        public virtual string UserId
        {
            get;
            set;
        }
    
        /// <summary>
        /// Time is a non-nullable DateTime, so a comment whose time is never set carries
        /// DateTime.MinValue rather than null.
        /// </summary>
        public virtual System.DateTime Time
        {
            get;
            set;
        }
    
        public virtual string Content
        {
            get;
            set;
        }
    
        public virtual int State
        {
            get;
            set;
        }
    
        public virtual string IP
        {
            get;
            set;
        }

        #endregion

    }
}

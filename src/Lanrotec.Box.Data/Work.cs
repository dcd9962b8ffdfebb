/*
 * A work-item entity with two child collections, attachments and targets, whose items have their
 * back reference to this work kept in step. Each collection is created lazily as a
 * FixupCollection, and its CollectionChanged event is wired to a handler. When items are added,
 * the handler points their fBox_Work at this work. When items are removed, it clears that
 * reference only if it still points here. Replacing a collection moves the handler subscription
 * from the old collection to the new one, but only for FixupCollections; any other ICollection
 * gets no fixup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Entity.Core.Objects.DataClasses;
namespace Lanrotec.Box.Data
{
    public class Work
    {
        private ICollection<WorkAttachment> _fBox_WorkAttachment;
        private ICollection<WorkTarget> _fBox_WorkTarget;

        public virtual string Id { get; set; }
        public virtual string FlowNO { get; set; }
        public virtual string Title { get; set; }
        public virtual DateTime CreateTime { get; set; }
        public virtual Nullable<DateTime> ProposalCompleteTime { get; set; }
        public virtual string CreatorId { get; set; }
        public virtual string Content { get; set; }
        public virtual string Type { get; set; }
        public virtual string FollowId { get; set; }
        public virtual string Url { get; set; }
        /// <summary>
        /// 办理主体：主办的处理人(WorkTarget.Id)
        /// </summary>
        public virtual string MainTargetId { get; set; }

        public virtual ICollection<WorkAttachment> fBox_WorkAttachment
        {
            get
            {
                // Because the collection is created on first read, the getter never returns null.
                // The handler is attached before the collection is exposed, so adds made through
                // the getter are always seen.
                if (_fBox_WorkAttachment == null)
                {
                    var newCollection = new FixupCollection<WorkAttachment>();
                    newCollection.CollectionChanged += FixupfBox_WorkAttachment;
                    _fBox_WorkAttachment = newCollection;
                }
                return _fBox_WorkAttachment;
            }
            set
            {
                if (!ReferenceEquals(_fBox_WorkAttachment, value))
                {
                    // The as cast gives null for null or for a collection that is not a
                    // FixupCollection, so only FixupCollections are unsubscribed. Otherwise the
                    // discarded collection would keep re-pointing items at this work.
                    var previousValue = _fBox_WorkAttachment as FixupCollection<WorkAttachment>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_WorkAttachment;
                    }
                    _fBox_WorkAttachment = value;
                    // Assigning null leaves the field null, and the next read creates a fresh
                    // empty collection.
                    var newValue = value as FixupCollection<WorkAttachment>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_WorkAttachment;
                    }
                }
            }
        }
    
        public virtual ICollection<WorkTarget> fBox_WorkTarget
        {
            get
            {
                if (_fBox_WorkTarget == null)
                {
                    var newCollection = new FixupCollection<WorkTarget>();
                    newCollection.CollectionChanged += FixupfBox_WorkTarget;
                    _fBox_WorkTarget = newCollection;
                }
                return _fBox_WorkTarget;
            }
            // Same subscription hand-over as the attachment setter, here for targets.
            set
            {
                if (!ReferenceEquals(_fBox_WorkTarget, value))
                {
                    var previousValue = _fBox_WorkTarget as FixupCollection<WorkTarget>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_WorkTarget;
                    }
                    _fBox_WorkTarget = value;
                    var newValue = value as FixupCollection<WorkTarget>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_WorkTarget;
                    }
                }
            }
        }

        /// <summary>
        /// NewItems and OldItems can each be null depending on the change action, so each one is
        /// checked separately.
        /// </summary>
        private void FixupfBox_WorkAttachment(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (WorkAttachment item in e.NewItems)
                {
                    // Every added attachment is pointed at this work, including one that was
                    // previously linked to another work.
                    item.fBox_Work = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (WorkAttachment item in e.OldItems)
                {
                    // The reference check leaves alone an item that already belongs to another
                    // work, for example one moved to work B before being removed from this
                    // collection.
                    if (ReferenceEquals(item.fBox_Work, this))
                    {
                        item.fBox_Work = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// The same logic as the attachment handler, applied to targets through their fBox_Work.
        /// </summary>
        private void FixupfBox_WorkTarget(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (WorkTarget item in e.NewItems)
                {
                    item.fBox_Work = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (WorkTarget item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_Work, this))
                    {
                        item.fBox_Work = null;
                    }
                }
            }
        }
    
    }
}

/*
 * Records a user's assignment to a Work, with several timestamps, and keeps the Work link and
 * WorkId in step. Setting fBox_Work moves this object between the fBox_WorkTarget collections and
 * copies the Work's Id. Setting fBox_Work to null also nulls WorkId. Setting WorkId to another Id
 * drops a Work whose Id no longer matches, and _settingFK keeps that drop from nulling the key
 * being assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 工作目标用户。
    /// </summary>
    public class WorkTarget
    {
        /// <summary>
        /// True only inside the WorkId setter, and reset in finally so an exception cannot leave it
        /// set.
        /// </summary>
        private bool _settingFK;

        #region 主属性
    
        public virtual string Id
        {
            get;
            set;
        }
    
        private string _workId;
        public virtual string WorkId
        {
            get
            {
                return _workId;
            }
            set
            {
                try
                {
                    _settingFK = true;
                    if (_workId != value)
                    {
                        if (this.fBox_Work != null && this.fBox_Work.Id != value)
                        {
                            this.fBox_Work = null;
                        }
                        _workId = value;
                    }
                }
                finally
                {
                    _settingFK = false;
                }
            }
        }

        public virtual string UserId
        {
            get;
            set;
        }

        public virtual DateTime AssignTime
        {
            get;
            set;
        }

        /// <summary>
        /// ReceiveTime, CompleteTime and TargetViewTime are nullable and can stay unset.
        /// AssignTime, LastUpdateTime and CreatorViewTime always hold a value, which is
        /// DateTime.MinValue until assigned.
        /// </summary>
        public virtual Nullable<DateTime> ReceiveTime
        {
            get;
            set;
        }

        public virtual Nullable<DateTime> CompleteTime
        {
            get;
            set;
        }
    
        public virtual DateTime LastUpdateTime
        {
            get;
            set;
        }

        public virtual Nullable<DateTime> TargetViewTime
        {
            get;
            set;
        }

        public virtual DateTime CreatorViewTime
        {
            get;
            set;
        }

        #endregion

        #region 导航属性

        private Work _fBox_Work;
        public virtual Work fBox_Work
        {
            get
            {
                return _fBox_Work;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_Work, value))
                {
                    var previousValue = _fBox_Work;
                    _fBox_Work = value;
                    FixupfBox_Work(previousValue);
                }
            }
        }

        #endregion

        #region 关联修正

        private void FixupfBox_Work(Work previousValue)
        {
            if (previousValue != null && previousValue.fBox_WorkTarget.Contains(this))
            {
                previousValue.fBox_WorkTarget.Remove(this);
            }
            if (fBox_Work != null)
            {
                if (!fBox_Work.fBox_WorkTarget.Contains(this))
                {
                    fBox_Work.fBox_WorkTarget.Add(this);
                }
                if (WorkId != fBox_Work.Id)
                {
                    WorkId = fBox_Work.Id;
                }
            }
            else if (!_settingFK)
            {
                // Reached when fBox_Work is set to null directly, and clears the key too. During
                // the WorkId setter this step is skipped, so the new WorkId is stored instead.
                this.WorkId = null;
            }
        }

        #endregion
    }
}

/*
 * Holds one fetch code record tied to a space file through SpaceFileId, with creation data and an
 * optional EndTime. The key and the fBox_SpaceFile reference keep each other in step. Setting the
 * reference adds this object to the file's fBox_FetchCode collection and copies the file's Id.
 * Setting a different key drops a loaded reference whose Id no longer matches.
 */
namespace Lanrotec.Box.Data
{
    public class FetchCode
    {
        #region 基元属性

        public virtual string Id
        {
            get;
            set;
        }

        public virtual string SpaceFileId
        {
            get { return _spaceFileId; }
            set
            {
                if (_spaceFileId != value)
                {
                    // Clearing the reference runs the fixup, which removes this code from the old
                    // file's collection; the fixup does not write the key, because the reference
                    // is null by then.
                    if (this.fBox_SpaceFile != null && this.fBox_SpaceFile.Id != value)
                    {
                        this.fBox_SpaceFile = null;
                    }
                    _spaceFileId = value;
                }
            }
        }
        private string _spaceFileId;

        public virtual string CreateUserId
        {
            get;
            set;
        }

        public virtual System.DateTime CreateTime
        {
            get;
            set;
        }

        public virtual System.Nullable<System.DateTime> EndTime
        {
            get;
            set;
        }

        #endregion
        #region 导航属性

        public virtual SpaceFile fBox_SpaceFile
        {
            get { return _fBox_SpaceFile; }
            set
            {
                if (!ReferenceEquals(_fBox_SpaceFile, value))
                {
                    var previousValue = _fBox_SpaceFile;
                    _fBox_SpaceFile = value;
                    FixupfBox_SpaceFile(previousValue);
                }
            }
        }
        private SpaceFile _fBox_SpaceFile;

        private void FixupfBox_SpaceFile(SpaceFile previousValue)
        {
            if (previousValue != null && previousValue.fBox_FetchCode.Contains(this))
            {
                previousValue.fBox_FetchCode.Remove(this);
            }
    
            if (fBox_SpaceFile != null)
            {
                if (!fBox_SpaceFile.fBox_FetchCode.Contains(this))
                {
                    fBox_SpaceFile.fBox_FetchCode.Add(this);
                }
                // This inner SpaceFileId write does not loop: its setter finds the reference's Id
                // equal to the new value and leaves the reference alone.
                if (SpaceFileId != fBox_SpaceFile.Id)
                {
                    SpaceFileId = fBox_SpaceFile.Id;
                }
            }
        }

        #endregion

    }
}

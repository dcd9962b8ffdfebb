/*
 * Holds one configuration entry as four plain strings, For, Type, Name and Value, with no checks
 * or logic, so empty or duplicate combinations are accepted as given.
 */
using System;

namespace Lanrotec.Box.Data
{
    public class Config
    {
        #region Primitive Properties
    
        public virtual string For
        {
            get;
            set;
        }
    
        public virtual string Type
        {
            get;
            set;
        }
    
        public virtual string Name
        {
            get;
            set;
        }
    
        public virtual string Value
        {
            get;
            set;
        }

        #endregion

    }
}

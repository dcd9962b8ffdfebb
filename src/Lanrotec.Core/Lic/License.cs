/*
 * Models a software license that is itself a dictionary of string keys to string values. It adds
 * typed members for a status code, a grace period in days, an expiry time and a public error flag.
 * It also has several read-only string properties, a read-write RandomCode property and private
 * validation and value-reading helpers. A private field holds a Manage reference.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;


namespace Lanrotec.Core.Lic
{
    /// <summary>
    /// Inherits Dictionary&lt;string, string&gt; with the default comparer, so keys match
    /// case-sensitively. Adding a duplicate key through Add throws, while the indexer setter
    /// overwrites the old value.
    /// </summary>
    public class License : Dictionary<string, string>
    {
        /// <summary>
        /// Private, so outside code reaches this Manage object only through members of this class.
        /// </summary>
        private Manage manager;
        /// <summary>
        /// A public field rather than a property, so any caller can set or clear it directly, with
        /// no property logic in between.
        /// </summary>
        public bool IsError;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Validate()
        {
            return true;
        }

        public string Org
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
        }

        public string SN
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
        }

        public string Version
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
        }

        public string EndTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
        }

        public string Modules
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
        }

        public string OrgCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
        }

        public string UserCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
        }

        /// <summary>
        /// 授权状态码，"2" 表示已失效
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 到期后的宽限天数
        /// </summary>
        public int DelayDay { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public DateTime enTime { get; set; }

        private string randomCode;

        public string RandomCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(string);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// Sets nothing beyond the empty base dictionary. Until they are assigned, Code is null,
        /// DelayDay is 0 and enTime is DateTime.MinValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public License() 
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadValue(string name)
        {
            return default(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal Manage GetManager() => null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetManager(Manage value) { }

    }
}

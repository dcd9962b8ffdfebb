/*
 * Defines exceptions carrying a message and optionally a wrapped inner exception; NoDataException
 * derives from MessageException, so a handler catching MessageException also catches it.
 */
using System;
using System.Runtime.CompilerServices;

namespace Lanrotec.Core
{
    public class MessageException : Exception
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining these constructors into their callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MessageException(string message) : base(message) { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MessageException(string message, Exception innerException) : base(message, innerException) { }
    }
}

namespace Lanrotec.Core
{
    /// <summary>
    /// 缺少必需的数据
    /// </summary>
    public class NoDataException : MessageException
    {
        public NoDataException(string message) : base(message) { }
    }
}

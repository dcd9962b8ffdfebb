using System;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    public class LogService : LogServiceBase
    {
        /// <summary>
        /// Static private query inputs hold no instance state, so every paged query reads them
        /// itself.
        /// </summary>
        private static string FileId
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Nullable, so a query may have no start or end time.
        /// </summary>
        private static DateTime? StartTime
        {
            get
            {
                return null;
            }
        }

        private static DateTime? EndTime
        {
            get
            {
                return null;
            }
        }

        private static string FilePath
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each query returns a PageResult rather than a full list, so callers get results one page
        /// at a time.
        /// </summary>
        public static PageResult Upload()
        {
            return null;
        }

        public static PageResult FileAction()
        {
            return null;
        }

        public static PageResult AllAction()
        {
            return null;
        }
    }
}

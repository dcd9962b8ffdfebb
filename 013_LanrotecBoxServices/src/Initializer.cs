using System.Web;
using Lanrotec.Core.Common;
using Lanrotec.Core.Extension;
using Lanrotec.Core.Json;
using Lanrotec.Core.Redis;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Util;
using Lanrotec.BaseCenter.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Box.Core.Model;
using Lanrotec.Box.Core.FileConverter;
using Lanrotec.Box.FileConverters;

namespace Lanrotec.Box.Services
{
    public class Initializer
    {
        /// <summary>
        /// Static and parameterless, so startup code can call it without creating an instance or
        /// passing the request.
        /// </summary>
        public static void Application_Start()
        {
        }
    }
}

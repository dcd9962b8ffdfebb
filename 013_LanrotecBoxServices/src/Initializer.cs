using System.Web;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;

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

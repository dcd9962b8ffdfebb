using Lanrotec.Core.Json;
using Lanrotec.Core.Extension;
using Lanrotec.Core.Json.Util;
using Lanrotec.Core.Ajax;
using System.Web.SessionState;
using System.Web;
using Lanrotec.Box.Data;
using Lanrotec.Core.Common;
using Lanrotec.Box.Core;
using Lanrotec.Core.Common.Util;
using Lanrotec.Core.Redis;
using Lanrotec.Core.Utility;
using Lanrotec.Box.Core.Util;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// Full session state makes ASP.NET serialize this session's concurrent requests, so session
    /// writes are kept.
    /// </summary>
    public class AjaxService : RealAjaxService, IRequiresSessionState
    {
        
    }

    /// <summary>
    /// Read-only session state lets this session's requests run in parallel, though session writes
    /// are lost.
    /// </summary>
    public class AjaxRService : RealAjaxService, IReadOnlySessionState, IRequiresSessionState
    {
    }
}

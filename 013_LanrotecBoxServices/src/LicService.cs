using Lanrotec.Box.Core;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// This service declares no members of its own.
    /// </summary>
    public class LicService : ServiceBase
    {
    }
}

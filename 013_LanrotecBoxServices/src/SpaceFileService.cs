using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Web;
using Lanrotec.Box.FileConverters;

namespace Lanrotec.Box.Services
{
    public partial class SpaceFileService : ServiceBase
    {
    }
}

using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Core.Encrypt;
using Lanrotec.Core.File;
using System.Data.Entity.Core.Objects;
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Message.Contracts.Model;
using Lanrotec.BaseCenter.Message.Contracts.Entity;
using Lanrotec.BaseCenter.Data;
using Aspose.Cells;
using System.Data.Entity.Core.Objects.DataClasses;


namespace Lanrotec.BaseCenter.Services
{
    public class TestService : ServiceBase
    {
        public static ActionResult TestUser()
        {
            return null;
        }
    }
}

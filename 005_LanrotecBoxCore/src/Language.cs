using Lanrotec.Core;
using Lanrotec.Core.UI;
using System.Web;

namespace Lanrotec.Box.Core
{
    public class Language : Lanrotec.Core.Language
    {

    }
}

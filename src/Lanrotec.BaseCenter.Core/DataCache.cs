/*
 * Provides a static Init method whose empty body does nothing.
 */
using System.Web;
using System.Web.UI;

using Lanrotec.BaseCenter.Data;

namespace Lanrotec.BaseCenter.Core
{
    public class DataCache
    {
        public static void Init()
        {
        }
    }
}

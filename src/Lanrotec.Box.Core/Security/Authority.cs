/*
 * Declares Authority, whose static Check accepts any number of id strings.
 */
using Lanrotec.Core.Security;

namespace Lanrotec.Box.Core.Security
{
    public class Authority
    {
        public static void Check(params string[] ids)
        {
            
        }
    }
}

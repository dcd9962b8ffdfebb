/*
 * Check accepts any number of ids and returns without action.
 */
using Lanrotec.BaseCenter.Data;

namespace Lanrotec.BaseCenter.Core.Security
{
	public class Authority
	{
        public static void Check(params string[] ids)
        {
        }
    }
}

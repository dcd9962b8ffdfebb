/*
 * Contract for a data context whose only member is a settable ReadOnly flag.
 */
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using Lanrotec.Core.DBUtility;

namespace Lanrotec.Core.DBUtility
{
	public interface IDataContext
	{
		bool ReadOnly { get; set; }
	}
}

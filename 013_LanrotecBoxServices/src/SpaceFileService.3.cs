using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Linq;

namespace Lanrotec.Box.Services
{
	/// <summary>
	/// 文件服务。
	/// </summary>
	public partial class SpaceFileService: ServiceBase
	{
		/// <summary>
		/// Recycle mode returns before the state and parent filters, so those rules never apply to
		/// recycle-bin queries.
		/// </summary>
		static IQueryable<SpaceFile>  GetSourceQuery(IQueryable<SpaceFile> query, bool excludeFolder)
		{
			if (RForm["Cmd"] == "recycle")
			{
				return RecycleService.GetRecycleQuery(query);
			}

			// Keeps only items whose State has bit 2 clear.
			query = query.Where(i => (2 & i.State) == 0);

			string parentId = Request["parentId"];
			if (string.IsNullOrEmpty(parentId))
			{
				// Without parentId and with excludeFolder set, items at every level are returned,
				// not just top-level ones.
				if (!excludeFolder)
				{
					query = query.Where(i => i.ParentId == null);
				}
			}
			else
			{
				query = query.Where(i => i.ParentId == parentId);
			}

			return query;
		}


	}
}

/*
 * Narrows space file queries for a listing: drops files with the Deleted flag in State, keeps one
 * parent folder or the top level, optionally only starred or shared files, and puts the folder's
 * ACL and upload rule into a result. The branches follow values read from the current request.
 */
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
		static IQueryable<SpaceFile>  GetSourceQuery(IQueryable<SpaceFile> query, bool excludeFolder)
		{
			// Cmd recycle hands the query to the recycle service, skipping every filter below.
			if (RForm["Cmd"] == "recycle")
			{
				return RecycleService.GetQuery(query);
			}

			// Bitwise test: a file stays only while the Deleted bit is clear in State.
			query = query.Where(i => ((int)FileState.Deleted & i.State) == 0);

			string parentId = Request["parentId"];
			if (string.IsNullOrEmpty(parentId))
			{
				// No parentId with excludeFolder true adds no parent filter, keeping files of
				// every level.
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

		/// <summary>
		/// 去掉回收站中的，只留 parentId 下的（没有 parentId 时为最上层）
		/// </summary>
		protected static IQueryable<SpaceFile> AddDeleteFilters(BoxDataEntities db, IQueryable<SpaceFile> query, string parentId)
		{
			query = query.Where(i => ((int)FileState.Deleted & i.State) == 0);
			return string.IsNullOrEmpty(parentId) ? query.Where(i => i.ParentId == null) : query.Where(i => i.ParentId == parentId);
		}

		/// <summary>
		/// 请求中 star=true 只留加星的，share=true 只留分享过的
		/// </summary>
		protected static IQueryable<SpaceFile> AddOtherFilters(BoxDataEntities db, IQueryable<SpaceFile> query, string spaceId, string parentId)
		{
			if (Request["star"] == _true)
			{
				query = query.Where(i => i.Star > 0);
			}
			if (Request["share"] == _true)
			{
				query = query.Where(i => i.ShareCount > 0);
			}
			return query;
		}

		/// <summary>
		/// 文件夹的设置放进结果：权限 ACL（向上查找）与上传规则 DirUploadMessage
		/// </summary>
		protected static void GetDirSetting(BoxDataEntities db, string spaceId, string parentId, Lanrotec.Core.Ajax.ActionResult setting)
		{
			var id = string.IsNullOrEmpty(parentId) ? SpaceCenter.GetRootId(db, spaceId) : parentId;
			setting["ACL"] = DBFuns.GetFileACL(db, id);
			// Yields null when the folder has no such extension row.
			setting["DirUploadMessage"] = db.SpaceFileEx.Where(x => x.SpaceFileId == id && x.Type == FileExKey.DirUploadMessage).Select(x => x.Value).FirstOrDefault();
		}


	}
}

/*
 * Builds paged AJAX listing results from the current request's form and query values. The public
 * PageData lists public shares in normal status, optionally narrowed by a search key matched
 * against title or summary, then sorts, pages and projects each row with the sharer's nickname and
 * a file type. The private overload lists files under one parent in the current space, filtered by
 * the Deleted bit, type, star, share count and a key. Both count the filtered query before paging,
 * so the total covers every match rather than one page.
 */
using System;
using System.Linq;
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services {
	public class FromShareService : ServiceBase {
		public static PageResult PageData() {
			using (BoxDataEntities db = NewDB) {
				// The enum is converted to int outside the query to compare against the integer
				// Status column.
				int normalStatus = Convert.ToInt32(InfoStatus.Normal);
				var userSpaceId = SpaceCenter.CurrentUserSpace.Id;
				var orgSpaceId = SpaceCenter.CurrentOrgSpace.Id;
				var totalShare = db.Share.Where(
					p => p.IsPublic &&
						p.Status == normalStatus
					);
				string key = RForm["key"];
				if (!string.IsNullOrEmpty(key)) {
					totalShare = totalShare.Where(
						p => p.Title.Contains(key) ||
							p.Summary.Contains(key)
						);
				}
				int total = totalShare.Count();
				// Any direction other than "ASC", in any case, sorts descending: "asc" gives
				// ascending, "desc" or any other text gives descending.
				bool isSortDescending = Paging.SortDirection.ToUpper() != "ASC";
				// An unknown sort expression orders by time, newest first, before Skip and Take.
				switch (Paging.SortExpression) {
					case "creatime":
						totalShare = isSortDescending
							? totalShare.OrderByDescending(p => p.Time)
							: totalShare.OrderBy(p => p.Time);
						break;
					case "title":
						totalShare = isSortDescending
							? totalShare.OrderByDescending(p => p.Title)
							: totalShare.OrderBy(p => p.Title);
						break;
					case "size":
						totalShare = isSortDescending
							? totalShare.OrderByDescending(p => p.Size)
							: totalShare.OrderBy(p => p.Size);
						break;
					default:
						totalShare = totalShare.OrderByDescending(p => p.Time);
						break;
				}
				// Skip and Take apply after ordering. The user value is the first matching
				// nickname, and the type comes from the first SpaceFile reached through ShareFile
				// rows with the same FetchCode.
				var shareResult = totalShare
					.Skip(Paging.PageStart)
					.Take(Paging.PageSize)
					.Select(p => new {
						id = p.FetchCode,
						user =
							db.User.Where(q => q.Id == p.ShareUserId)
								.Select(q => q.NickName)
								.FirstOrDefault(),
						name = p.Title,
						type = db.ShareFile
							.Where(q => q.FetchCode == p.FetchCode)
							.SelectMany(q => db.SpaceFile
								.Where(r => r.Id == q.SpaceFileId)
								.Select(r => r.Type)
							).FirstOrDefault(),
						size = p.Size,
						time = p.Time,
						fetchFode = p.FetchCode
					}).ToArray();
				var result = new PageResult(total, shareResult);
				result["FetchCodeUrlFormat"] = FetchCodeServiceBase.ShareUrlFormat;
				return result;
			}
		}

		private static PageResult PageData(string parentId) {
			using (BoxDataEntities db = NewDB) {
				var totalShare = db.SpaceFile
					.Where(p => p.SpaceID == SpaceCenter.CurrentSpaceId
						&& p.ParentId == parentId
					);
				// IsShare "0" keeps rows whose State has the Deleted bit set; any other value,
				// including none, keeps rows without it.
				if (RForm["IsShare"] == "0") {
					totalShare = totalShare.Where(p => ((int)FileState.Deleted & p.State) != 0);
				} else {
					totalShare = totalShare.Where(p => ((int)FileState.Deleted & p.State) == 0);
				}
				// Type is parsed case-insensitively as a FileTypes name or number; "-1" or a value
				// that fails to parse leaves the type unfiltered, because the exception is caught.
				if (!string.IsNullOrEmpty(Request["type"])
					&& Request["type"] != "-1") {
					try {
						FileTypes type = (FileTypes) Enum.Parse(typeof(FileTypes),
							Request["type"], true);
						int iTypeValue = (int) type;
						totalShare = totalShare.Where(p => p.Type == iTypeValue);
					} catch { }
				}
				if (Request["star"] == "1") {
					totalShare = totalShare.Where(p => p.Star > 0);
				}
				if (Request["st"] == "1") {
					totalShare = totalShare.Where(p => p.ShareCount > 0);
				}
				string key = RForm["key"];
				// Besides name and remark, the key matches extension rows of type TXT or OCR whose
				// Value contains it.
				if (!string.IsNullOrEmpty(key)) {
					totalShare = totalShare.Where(
						p => p.Name.Contains(key) ||
							p.Remark.Contains(key) ||
							db.SpaceFileEx.Any(
								q => q.SpaceFileId == p.Id &&
									(q.Type == "TXT" || q.Type == "OCR") &&
									q.Value.Contains(key))
						);
				}
				int total = totalShare.Count();
				// Unless sorting by type, folders come first, because false (a folder) orders
				// before true.
				if (Paging.SortExpression != "type") {
					totalShare = totalShare.OrderBy(p => p.Type != (int)FileTypes.Folder);
				}
				var fileDataSource = Paging.Paged(totalShare, null, null);
				var arg = fileDataSource
					.Select(p => new {
						id = p.Id,
						fileId = p.Id,
						name = p.Name,
						type = p.Type,
						size = p.Size,
						time = p.Time
					}).ToArray();
				PageResult result = new PageResult(total, arg);

				return result;
			}
		}
	}
}

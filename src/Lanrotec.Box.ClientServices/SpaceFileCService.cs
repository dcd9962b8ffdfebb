/*
 * Lists the entries of the current space under one parent folder, with upload size and owner
 * details for each entry. It then adds the folder settings and the parent's version stamp to the
 * result. Filtering is left to AddDeleteFilters and AddOtherFilters, and every query uses the one
 * database context opened for the call.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;
using System.Data;
using Lanrotec.Box.Services;

namespace Lanrotec.Box.ClientServices {
  public class SpaceFileCService : SpaceFileService {

    public new static ActionResult GetAll() {
      using (var db = NewDB) {
        var spaceId = SpaceCenter.CurrentSpaceId;
        var q = db.SpaceFile.Where(uf => uf.SpaceID == spaceId);
        var parentId = Request["parentId"];
        q = AddDeleteFilters(db, q, parentId);
        q = AddOtherFilters(db, q, spaceId, parentId);
        bool withOrg = SpaceCenter.IsWithOrg;
        var selfId = CurrentUserId;
        // Owner id and nickname are filled in only for org spaces or for entries owned by someone
        // else, so the caller's own entries in a personal space carry nulls. uploaded falls back
        // to its default when no File row matches. ToArray runs the query before times are
        // formatted to millisecond text in memory.
        var files = q.Select(o => new {
          id = o.Id,
          name = o.Name,
          type = o.Type,
          size = o.Size,
          time = o.Time,
          uploaded = db.File.Where(f => f.Id == o.FileId).Select(f => f.UploadSize).FirstOrDefault(),
          share = o.ShareCount,
          userId = (withOrg || o.UserId != selfId) ? o.UserId : null,
          userName = (withOrg || o.UserId != selfId) ? db.User.Where(u => u.Id == o.UserId).Select(u => u.NickName).FirstOrDefault() :
            null,
        }).ToArray().Select(o => new {
          id = o.id,
          name = o.name,
          type = o.type,
          size = o.size,
          time = o.time.ToString("yyyy-MM-dd HH:mm:ss.fff"),
          uploaded = o.uploaded,
          share = o.share,
          userId = o.userId,
          userName = o.userName
        });

        ActionResult result = ActionResult.Success(files);
        GetDirSetting(db, spaceId, parentId: parentId, setting: result);
        // An empty or missing parentId means the space root, so the version is read from the root
        // entry.
        string pId = string.IsNullOrEmpty(parentId) ? SpaceCenter.GetRootId(db, spaceId) : parentId;
        var version = db.SpaceFile.Where(o => o.Id == pId).Select(o => o.Version).FirstOrDefault();
        result["ParentVersion"] = version.ToString("yyyy-MM-dd HH:mm:ss.fff");
        return result;
      }
    }
  }
}

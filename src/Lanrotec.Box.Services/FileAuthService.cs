/*
 * Serves permission requests for three kinds of principal: users ("U"), roles ("R") and
 * departments ("D"). Each public action reads the principal name from the request and hands it,
 * with its type code, to one of three shared helpers. GetAuth lists the principal's permission on
 * every folder, file and collection. SetAuth writes access flags for a '|'-separated list of ids,
 * and ClearAuth deletes the principal's entries for them. Both then walk up the ancestor tree,
 * level by level, while each level's permission keeps changing. Each returns an ActionResult that
 * is marked successful up front and collects one record per changed item.
 */
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Entity;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// Request, ActionResult and the data context are used directly, so every action depends on the
    /// current request holding the expected parameters.
    /// </summary>
    public class FileAuthService : ServiceBase
    {
        /// <summary>
        /// The nine actions differ only in the request key they read ("user", "role" or
        /// "department") and the one-letter type code they pass on.
        /// </summary>
        public static ActionResult GetUserAuth()
        {
            var user = Request.GetString("user");
            return GetAuth("U", user);
        }

        public static ActionResult SetUserACL()
        {
            var user = Request.GetString("user");
            return SetAuth("U", user);
        }

        public static ActionResult ClearUserACL()
        {
            var user = Request.GetString("user");
            return ClearAuth("U", user);
        }

        public static ActionResult GetRoleAuth()
        {
            var role = Request.GetString("role");
            return GetAuth("R", role);
        }

        public static ActionResult SetRoleACL()
        {
            var role = Request.GetString("role");
            return SetAuth("R", role);
        }

        public static ActionResult ClearRoleACL()
        {
            var role = Request.GetString("role");
            return ClearAuth("R", role);
        }

        public static ActionResult GetDepartmentAuth()
        {
            var department = Request.GetString("department");
            return GetAuth("D", department);
        }

        public static ActionResult SetDepartmentACL()
        {
            var department = Request.GetString("department");
            return SetAuth("D", department);
        }

        public static ActionResult ClearDepartmentACL()
        {
            var department = Request.GetString("department");
            return ClearAuth("D", department);
        }

        /// <summary>
        /// Both overloads delegate to AdjustAuth with the same arguments; this one discards the out
        /// flag and returns only the permission value.
        /// </summary>
        private static int AdjustPermission(BoxDataEntities ctx, string id, string authType, bool add)
        {
            bool flag;
            return AdjustAuth(ctx, id, authType, out flag);
        }

        /// <summary>
        /// Like the overload above, but passes out AdjustAuth's flag, which callers report as "add"
        /// for a changed item.
        /// </summary>
        private static int AdjustPermission(BoxDataEntities ctx, string id, string authType, out bool added)
        {
            return AdjustAuth(ctx, id, authType, out added);
        }

        /// <summary>
        /// Loads all FileProperty rows first and then queries the relative auth once per row, so
        /// the cost grows with the number of stored items.
        /// </summary>
        private static ActionResult GetAuth(string type, string name = null)
        {
            var result = new ActionResult();
            result.SetSuccess();
            // Only folders, files and collections are listed; rows of any other type are left out.
            int[] ids = new int[] { FileType.Folder.Id, FileType.File.Id, FileType.Collection.Id };
            using (var ctx = new BoxDataEntities())
            {
                var allFiles = ctx.FileProperty.Where(p => ids.Contains(p.Type)).ToArray();
                foreach (var file in allFiles)
                {
                    var fileAuth = ctx.GetRelativeAuth(file.Id, type, name);
                    // Tree fields are filled only when the returned object implements
                    // ITreeFileAuth. Other results are added as they are.
                    var tfa = fileAuth as ITreeFileAuth;
                    if (tfa != null)
                    {
                        tfa.FullPath = file.FullPath;
                        tfa.Name = file.Name;
                        tfa.Id = file.Id;
                        tfa.IsFolder = file.IsFolder;
                        tfa.Type = file.Type;
                        // Depth is the number of '/' separators, e.g. FullPath "a/b/c" splits into
                        // 3 parts, giving depth 2.
                        tfa.Depth = file.FullPath.Split('/').Length - 1;
                    }
                    result.Add(fileAuth);
                }
            }
            return result;
        }

        /// <summary>
        /// Request parameters are id (one or more ids joined by '|'), proxyWrite, read and write.
        /// The same flags apply to every listed id.
        /// </summary>
        private static ActionResult SetAuth(string type, string name = null)
        {
            var result = new ActionResult();
            result.SetSuccess();
            var id = Request.GetString("id");
            var p = Request.GetBoolean("proxyWrite");
            var r = Request.GetBoolean("read");
            var w = Request.GetBoolean("write");
            #region ...
            using (var ctx = new BoxDataEntities())
            {
                // "f1|f2" yields two ids. An id without '|' yields a single entry.
                var idList = id.Split('|');
                // All of this principal's entries are loaded once, matched by Principal only, and
                // then looked up in memory per id.
                var authList = ctx.FileAuth.Where(f => f.Principal == name).ToArray();

                foreach (var aid in idList)
                {
                    var reget = false;

                    var fileAuth = authList.FirstOrDefault(f => f.FileId == aid);
                    // With no stored entry, a new FileACL is built for this principal and type
                    // code.
                    if (fileAuth == null)
                    {
                        fileAuth = new FileACL { };
                        fileAuth.FileId = aid;
                        fileAuth.Principal = name;
                        fileAuth.PType = type;
                        // For a new entry, recheck is set when the principal's current proxy-write
                        // setting from GetProxyWrite differs from the requested one. For an
                        // existing entry, it is set when the stored ProxyWrite differs.
                        reget = ctx.GetProxyWrite(type, name) != p;
                    }
                    else if (fileAuth.ProxyWrite != p)
                    {
                        reget = true;
                    }
                    fileAuth.ProxyWrite = p;
                    fileAuth.Read = r;
                    fileAuth.Write = w;
                    fileAuth.GetAuth = false;

                    // permOld and permNew are compared to decide whether this id changed. Only a
                    // change is reported and starts the walk up to the ancestors.
                    var permOld = AdjustPermission(ctx, aid, type, false);
                    var permNew = AdjustPermission(ctx, aid, type, out var added);
                    if (permOld != permNew)
                    {
                        // Once the change is recorded, the entry is set Detached, so the context
                        // no longer tracks it.
                        ctx.Entry(fileAuth).State = EntityState.Detached;
                        result.Add(new { id = aid, add = added, recheck = reget, oldPermission = permOld, newPermission = permNew });
                        #region .....
                        // Both parent collections, the row's own ParentId and that of its linked
                        // File, are flattened into one list, with nulls dropped.
                        var parentIds = ctx.FileProperty.Where(f => f.Id == aid).Select(f => f.ParentId).Concat(ctx.FileProperty.Where(f => f.Id == aid).Select(f => f.File.ParentId)).SelectMany(f => f).Where(f => f != null).ToArray();
                        // Walks the tree one level per pass. It ends when no parent in a level
                        // changes permission, because only changed parents add their own parents
                        // to the next level.
                        while (parentIds.Length > 0)
                        {
                            var nextLevelParentIds = new List<string>();
                            // Existing entries for the whole level are fetched in one query before
                            // the parents are handled one by one.
                            var nextAuthList = ctx.FileAuth.Where(f => parentIds.Contains(f.FileId) && f.Principal == name).ToArray();
                            foreach (var pid in parentIds)
                            {
                                // A parent's recheck starts from the child's value and is then
                                // recomputed by the same rules used for the child.
                                var reget2 = reget; 

                                var nextFileAuth = nextAuthList.FirstOrDefault(f => f.FileId == pid);
                                if (nextFileAuth == null)
                                {
                                    nextFileAuth = new FileACL { };
                                    nextFileAuth.Principal = name;
                                    nextFileAuth.PType = type;
                                    nextFileAuth.FileId = pid;
                                    reget2 = ctx.GetProxyWrite(type, name) != p;
                                }
                                else if (nextFileAuth.ProxyWrite != p)
                                {
                                    reget2 = true;
                                }
                                // Ancestors receive only the ProxyWrite flag. Read and Write are
                                // not set on them.
                                nextFileAuth.ProxyWrite = p;

                                var permOld2 = AdjustPermission(ctx, pid, type, false);
                                var permNew2 = AdjustPermission(ctx, pid, type, out var added2);
                                if (permNew2 != permOld2)
                                {
                                    ctx.Entry(nextFileAuth).State = EntityState.Detached;
                                    result.Add(new { id = pid, add = added2, recheck = reget2, oldPermission = permOld2, newPermission = permNew2 });
                                    // Only a parent whose permission changed adds its own parents
                                    // to the next level.
                                    var nextIds = ctx.FileProperty.Where(f => f.Id == pid).Select(f => f.ParentId).Concat(ctx.FileProperty.Where(f => f.Id == pid).Select(f => f.File.ParentId)).SelectMany(f => f);
                                    nextLevelParentIds.AddRange(nextIds.Where(f => f != null));
                                }
                                else
                                {
                                    if (nextFileAuth.Id != null)
                                    {
                                        nextFileAuth.GetAuth = false;
                                        nextFileAuth.State = 7;
                                    }
                                }
                            }
                            parentIds = nextLevelParentIds.ToArray();
                        }
                        #endregion
                    }
                    else
                    {
                        if (fileAuth.Id == null)
                        {
                            fileAuth.GetAuth = false;
                            fileAuth.State = 7;
                        }
                    }
                }
                // One submit covers the edits for all listed ids and their ancestors.
                ctx.SubmitChanges();
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Removes the principal's entries for each listed id, then walks its ancestors in the same
        /// way as SetAuth.
        /// </summary>
        private static ActionResult ClearAuth(string type, string name = null)
        {
            var result = new ActionResult();
            result.SetSuccess();
            var id = Request.GetString("id");
            #region ...
            using (var ctx = new BoxDataEntities())
            {
                var idList = id.Split('|');

                foreach (var aid in idList)
                {
                    var permOld = AdjustPermission(ctx, aid, type, false);
                    // Delete returns the number of rows removed. A count above zero is reported as
                    // both removed and recheck.
                    var size = ctx.FileAuth.Where(f => f.PType == type & f.Principal == name & f.FileId == aid).Delete();
                    // Pending changes are submitted between the two permission reads for this id.
                    ctx.SubmitChanges();
                    var permNew = AdjustPermission(ctx, aid, type, out var added);
                    // When the permission is unchanged, nothing is reported for this id and its
                    // ancestors are not visited.
                    if (permOld != permNew)
                    {
                        result.Add(new { id = aid, add = added, removed = size > 0, recheck = size > 0, oldPermission = permOld, newPermission = permNew });
                        #region .....
                        // Parents come from both the row's own and its linked File's parent
                        // collections, with nulls dropped, as in SetAuth.
                        var parentIds = ctx.FileProperty.Where(f => f.Id == aid).Select(f => f.ParentId).Concat(ctx.FileProperty.Where(f => f.Id == aid).Select(f => f.File.ParentId)).SelectMany(f => f).Where(f => f != null).ToArray();
                        while (parentIds.Length > 0)
                        {
                            var nextLevelParentIds = new List<string>();
                            foreach (var pid in parentIds)
                            {
                                var permOld2 = AdjustPermission(ctx, pid, type, false);
                                // Unlike SetAuth, each ancestor's entry for this principal is
                                // deleted as well. The context is submitted only when something
                                // was removed.
                                var size2 = ctx.FileAuth.Where(f => f.PType == type & f.Principal == name & f.FileId == pid).Delete();
                                if (size2 > 0)
                                    ctx.SubmitChanges();
                                var permNew2 = AdjustPermission(ctx, pid, type, out var added2);
                                // A changed ancestor is reported and its parents are queued. An
                                // unchanged one stops the walk on that branch.
                                if (permNew2 != permOld2)
                                {
                                    result.Add(new { id = pid, add = added2, removed = size2 > 0, recheck = size2 > 0, oldPermission = permOld2, newPermission = permNew2 });
                                    var nextIds = ctx.FileProperty.Where(f => f.Id == pid).Select(f => f.ParentId).Concat(ctx.FileProperty.Where(f => f.Id == pid).Select(f => f.File.ParentId)).SelectMany(f => f);
                                    nextLevelParentIds.AddRange(nextIds.Where(f => f != null));
                                }
                            }
                            // The next pass covers only parents queued by changed items, so an
                            // empty list ends the loop.
                            parentIds = nextLevelParentIds.ToArray();
                        }
                        #endregion
                    }
                }
                // A final submit sends anything still pending after all ids are handled.
                ctx.SubmitChanges();
            }
            #endregion
            // The result holds one record for each id or ancestor whose permission changed; it is
            // empty when nothing changed.
            return result;
        }
    }
}

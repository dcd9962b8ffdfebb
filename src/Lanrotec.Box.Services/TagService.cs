/*
 * Manages tags scoped to the current space, each identified by space id plus tag name. Every
 * database method opens its own context through NewDB and disposes it before returning, so the
 * database is the only state shared between calls. Save and Delete each act on one tag named in
 * the posted form. AddFileCount raises or lowers per-tag file counts and creates tags that don't
 * exist yet. PageData, PageData0 and GetRecommend only read tags for display.
 */
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public class TagService : ServiceBase
    {
        public static ActionResult Delete()
        {
            // The Tag (TagName in the current space) is bound from the request before the operation
            // runs, so the delete only acts on what was posted.
            var model = new Tag { SpaceId = SpaceCenter.CurrentSpaceId, TagName = RForm["TagName"] };
            using (var db = NewDB)
            {
                // Runs as one set-based delete against the database without loading rows or
                // calling SaveChanges; if nothing matches, nothing is deleted and success is still
                // returned.
                db.Tag.Delete(t => t.SpaceId == model.SpaceId && t.TagName == model.TagName);
            }
            return ActionResult.Success();
        }

        static ActionResult UpdateCount(Tag tag)
        {
            return null;
        }

        public static ActionResult Save()
        {
            // A missing TagName becomes an empty name after trimming, while TypeName is taken
            // untrimmed and may be null.
            var model = new Tag { SpaceId = SpaceCenter.CurrentSpaceId, TagName = (RForm["TagName"] ?? "").Trim(), TypeName = RForm["TypeName"] };

            using (var db = NewDB)
            {
                var tag = db.Tag.FirstOrDefault(t => t.SpaceId == model.SpaceId && t.TagName == model.TagName);
                // Acts as an upsert on space plus name: an existing tag keeps its FileCount and
                // only has TypeName replaced, even with null.
                if (tag == null)
                    db.Tag.AddObject(model);
                else
                    tag.TypeName = model.TypeName;
                db.SaveChanges();
            }
            return ActionResult.Success();
        }

        static ActionResult Update(Tag tag)
        {
            return null;
        }

        /// <summary>
        /// 当前空间中这些标签的文件数加 fileCount，没有的标签加上
        /// </summary>
        public static void AddFileCount(IEnumerable<string> tags, int fileCount)
        {
            var spaceId = SpaceCenter.CurrentSpaceId;
            using (var db = NewDB)
            {
                // Distinct matters because a tag added earlier in this loop is not saved yet, so a
                // repeated name would not be found and would be added twice; with tags a, a, b and
                // fileCount 2, both a and b rise by 2.
                foreach (var name in tags.Distinct())
                {
                    var tag = db.Tag.FirstOrDefault(t => t.SpaceId == spaceId && t.TagName == name);
                    if (tag == null)
                    {
                        tag = new Tag { SpaceId = spaceId, TagName = name };
                        db.Tag.AddObject(tag);
                    }
                    // A negative fileCount lowers the count but never below zero: a count of 1
                    // with fileCount -3 gives Max(0, -2) = 0. A missing tag is still created, at
                    // 0.
                    tag.FileCount = Math.Max(0, tag.FileCount + fileCount);
                }
                // One SaveChanges commits every tag change together.
                db.SaveChanges();
            }
        }

        private static IEnumerable<string> SplitTags(string tags)
        {
            List<string> tagArray = new List<string>();
            // Splits on space, comma, '|', '+' and the full-width comma '，', so tags typed with
            // either comma separate; RemoveEmptyEntries drops blanks from runs like "a,,b".
            // Duplicates are kept and entries are not trimmed. A null input throws.
            string[] arrTags = tags.Split(new[] { ' ', ',', '|', '+', '，' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arrTags.Length; i++)
            {
                tagArray.Add(arrTags[i]);
            }
            return tagArray;
        }

        public static ActionResult Init()
        {
            // Looks up the signed-in user, so this needs an authenticated session.
            var info = CurrentUser;
            // Exposes only the id, login name and nickname of the signed-in user.
            return ActionResult.Success(new { id = info.Id, loginName = info.LoginName, nickName = info.NickName });
        }

        /// <summary>
        /// 当前空间的标签，分页，文件多的在前；key 筛选名称
        /// </summary>
        public static PageResult PageData()
        {
            var spaceId = SpaceCenter.CurrentSpaceId;
            var key = SearchKey;
            using (var db = NewDB)
            {
                var q = db.Tag.Where(t => t.SpaceId == spaceId);
                if (!string.IsNullOrEmpty(key))
                    q = q.Where(t => t.TagName.Contains(key));
                // The total is counted before paging, so it covers every match, not just the
                // returned page.
                var total = q.Count();
                // Ordering ties on FileCount by name keeps the order stable across pages.
                var rows = Paging.Paged(q.OrderByDescending(t => t.FileCount).ThenBy(t => t.TagName), null, null)
                    .Select(t => new { name = t.TagName, type = t.TypeName, count = t.FileCount }).ToArray();
                return new PageResult(total, rows);
            }
        }

        /// <summary>
        /// 当前空间中某一类（TypeName，不给时所有）的全部标签，不分页
        /// </summary>
        public static PageResult PageData0()
        {
            var tag = new Tag { SpaceId = SpaceCenter.CurrentSpaceId, TypeName = RForm["TypeName"] };
            using (var db = NewDB)
            {
                // A null TypeName turns the type filter off, returning every tag in the space.
                var rows = db.Tag.Where(t => t.SpaceId == tag.SpaceId && (tag.TypeName == null || t.TypeName == tag.TypeName)).OrderBy(t => t.TagName)
                    .Select(t => new { name = t.TagName, type = t.TypeName, count = t.FileCount }).ToArray();
                // Nothing is paged here, so the total is the number of rows.
                return new PageResult(rows.Length, rows);
            }
        }

        /// <summary>
        /// 推荐的标签：当前空间用得最多的，和标签组中预设的
        /// </summary>
        public static ActionResult GetRecommend()
        {
            var spaceId = SpaceCenter.CurrentSpaceId;
            using (var db = NewDB)
            {
                // Only tags in use count: the top 20 by FileCount, ties broken by name.
                var used = db.Tag.Where(t => t.SpaceId == spaceId && t.FileCount > 0).OrderByDescending(t => t.FileCount).ThenBy(t => t.TagName)
                    .Take(20).Select(t => t.TagName).ToArray();
                // All TagGroup rows are loaded and grouped in memory by GroupName; they are not
                // filtered by space, so every space gets the same groups.
                var groups = db.TagGroup.ToArray().GroupBy(g => g.GroupName).Select(g => new { name = g.Key, tags = g.Select(t => t.Tag).ToArray() }).ToArray();
                return ActionResult.Success(new { used, groups });
            }
        }
    }
}

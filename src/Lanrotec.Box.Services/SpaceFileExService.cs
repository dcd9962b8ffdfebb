/*
 * Reads and writes extra per-file records, each a SpaceFileEx row keyed by file id and a type key,
 * such as tags, summary, open mode and folder upload rules. SetTags, SetSummary and GetFileExInfos
 * take the id from "fileId" and check access through SpaceFileService first. Each action works on
 * its own new database context. SetTags also moves TagService file counts from the old tag list to
 * the new one. SetOpenMessage and SetDirUploadMessage go through DBCustom, which turns returned
 * text into a success result, and AddOrModifyFolderEx, which inserts or updates one row and saves
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Linq.Expressions;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public class SpaceFileExService : ServiceBase
    {
        public static string RequestFileId
        {
            get
            {
                // Reads the "id" request value, while the other actions here read "fileId".
                return Request["id"].ToStr();
            }
        }

        /// <summary>
        /// 获取文件的附属信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="result"></param>
        /// <param name="spaceFileIds"></param>
        public static void FetchFileExs(BoxDataEntities db, ActionResult result, IEnumerable<string> spaceFileIds)
        {
            //文件扩展信息
            var query = from fe in db.SpaceFileEx
                        where spaceFileIds.Contains(fe.SpaceFileId) && fe.Type == FileExKey.Tags
                        select new
                        {
                            SpaceFile_ID = fe.SpaceFileId
                            ,
                            TagListJson = fe.Value

                        };

            var files = query.ToList();

            // When none of the given files has a tags row, no "tag" entry is written to the result
            // at all.
            if (files.Any())
            {
                var infos = new List<dynamic>();
                foreach (var f in files)
                {
                    infos.Add(new
                    {
                        id = f.SpaceFile_ID,
                        tags = f.TagListJson
                    });
                }
                // Each entry pairs a file id with its stored Value as is; SetTags writes that
                // value as a comma-joined list such as "a,b".
                result["tag"] = infos;    //默认字段名 tag   
            }
        }        

        #region 操作
        public static Lanrotec.Core.Ajax.ActionResult SetTags()
        {
            var field = new { fileId = Request["fileId"] };
            // The first check takes no file; once an id is known, the second check covers that
            // file too.
            SpaceFileService.CheckAuth();
            if (string.IsNullOrEmpty(field.fileId))
                return Lanrotec.Core.Ajax.ActionResult.Faild();
            SpaceFileService.CheckAuth(new[] { field.fileId });
            // Both commas and semicolons separate tags and blanks around them are trimmed, so "a;
            // b,,c" gives a, b, c; duplicates are kept.
            var tArray = (RForm["Tags"] ?? "").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select((string tag) => tag.Trim()).ToArray();

            using (var db = NewDB)
            {
                using (var t = BoxTransaction.CreateTransaction(db))
                {
                    // This joined form, e.g. "a,b,c", is what gets stored, compared with the old
                    // value below and later split on commas again.
                    string str = tArray.Join(",");

                    var ex = db.SpaceFileEx.FirstOrDefault((SpaceFileEx en) => en.SpaceFileId == field.fileId && en.Type == FileExKey.Tags);
                    // With no existing row and no new tags, nothing is added and the save below
                    // changes nothing.
                    if (ex == null)
                    {
                        if (tArray.Length != 0)
                        {
                            ex = new SpaceFileEx() { SpaceFileId = field.fileId, Type = FileExKey.Tags, Value = str };
                            db.SpaceFileEx.AddObject(ex);
                        }
                    }
                    else if (ex.Value == str)
                    {
                        // An unchanged list returns before any count change, leaving the
                        // transaction uncommitted.
                        return Lanrotec.Core.Ajax.ActionResult.Success();
                    }
                    else
                    {
                        // Every old tag is decremented by one before the new ones are incremented,
                        // so a tag in both lists ends with the same count.
                        if (ex.Value != null)
                            TagService.AddFileCount(ex.Value.Split(','), -1);
                        if (tArray.Length == 0)
                        {
                            // The bulk Delete from EntityFramework.Extensions sends its own delete
                            // statement instead of waiting for SaveChanges.
                            db.SpaceFileEx.Delete(en => en.SpaceFileId == field.fileId && en.Type == FileExKey.Tags);
                        }
                        else
                            ex.Value = str;
                    }
                    if (tArray.Any())
                        TagService.AddFileCount(tArray, 1);
                    db.SaveChanges();
                    // Commit comes after SaveChanges; returning without it, as the unchanged case
                    // does, does not commit the transaction.
                    t.Commit();
                    return Lanrotec.Core.Ajax.ActionResult.Success();
                }
            }
        }

        public static Lanrotec.Core.Ajax.ActionResult SetSummary()
        {
            var field = new { fileId = Request["fileId"] };
            SpaceFileService.CheckAuth();
            if (string.IsNullOrEmpty(field.fileId))
                return Lanrotec.Core.Ajax.ActionResult.Faild();
            SpaceFileService.CheckAuth(new[] { field.fileId });
            var summary = RForm["summary"];
            using (var db = NewDB)
            {
                // An empty or missing summary removes the summary row with a bulk delete that runs
                // at once, so no SaveChanges is needed on this path.
                if (string.IsNullOrEmpty(summary))
                {
                    db.SpaceFileEx.Delete(en => en.SpaceFileId == field.fileId && en.Type == FileExKey.Summary);
                    return Lanrotec.Core.Ajax.ActionResult.Success();
                }

                // Inserts a summary row if none exists for the file, otherwise overwrites its
                // value.
                var ex = db.SpaceFileEx.FirstOrDefault((SpaceFileEx en) => en.SpaceFileId == field.fileId && en.Type == FileExKey.Summary);
                if (ex != null)
                {
                    ex.Value = summary;
                }
                else
                {
                    ex = new SpaceFileEx() { SpaceFileId = field.fileId, Type = FileExKey.Summary, Value = summary };
                    db.SpaceFileEx.AddObject(ex);
                }
                db.SaveChanges();
                return Lanrotec.Core.Ajax.ActionResult.Success();
            }
        }

        /// <summary>
        /// 设置打开方式
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetOpenMessage()
        {
            string fileId = RequestFileId;
            string msg = RForm["msg"].ToStr();
            // Only the exact text "open" stores "true"; any other value, including an empty one,
            // stores "false".
            bool openInBrower = msg == "open";
            return SaveFileEx(fileId, FileExKey.OpenMessage, openInBrower ? "true" : "false");
        }

        /// <summary>
        /// 设置目录上传规则
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetDirUploadMessage()
        {
            string fileId = RequestFileId;
            string msg = RForm["msg"].ToStr();
            // The message is JSON carrying folderType and fileRename; the whole raw text, not the
            // parsed fields, is what gets stored.
            var json = JsonHelper.FromString<dynamic>(msg);
            int folderType = json.folderType;
            bool fileRename = json.fileRename;
            // A folder type of zero or below is rejected before the database is touched.
            if (folderType <= 0)
            {
                return ActionResult.Faild("参数错误，请重试");
            }

            return DBCustom((db)=>
            {
                // The id must name an existing SpaceFile row, or the action fails without storing
                // anything.
                var folder = db.SpaceFile.FirstOrDefault(r => r.Id == fileId);
                if (folder == null)
                {
                    return ActionResult.Faild("参数错误，请重试！");
                }
                else
                {
                    // 目录的上传规则（文件夹类型，重名时是否改名）存为它的附属信息
                    AddOrModifyFolderEx(db, fileId, FileExKey.DirUploadMessage, msg);

                    // DBCustom turns this returned text into the message of a success result.
                    return "操作成功！";
                }
            });            
        }
        #endregion

        #region 获取
        public static Lanrotec.Core.Ajax.ActionResult<Dictionary<string, string>> GetFileExInfos()
        {
            var field = new { fileId = Request["fileId"], keys = (RForm["keys"] ?? "").Split(',') };

            SpaceFileService.CheckAuth();
            if (string.IsNullOrEmpty(field.fileId))
                return Lanrotec.Core.Ajax.ActionResult<Dictionary<string, string>>.Faild();
            if (field.keys.Length == 0)
                return Lanrotec.Core.Ajax.ActionResult<Dictionary<string, string>>.Success();
            using (var db = NewDB)
            {
                // Requested keys with no row for the file are simply absent from the dictionary;
                // two rows of the same type for one file would make ToDictionary throw.
                var result = db.SpaceFileEx.Where(en => en.SpaceFileId == field.fileId && field.keys.Contains(en.Type)).Select(en => new { en.Type, en.Value }).ToDictionary((o) => o.Type, o => o.Value);
                return Lanrotec.Core.Ajax.ActionResult<Dictionary<string, string>>.Success(result);
            }
        }
        #endregion

        #region enc
        static ActionResult SaveFileEx(string fileId, string exName, string msg)
        {
            // The success message is the key name followed by a fixed suffix.
            return DBCustom((db) =>
            {
                AddOrModifyFolderEx(db, fileId, exName, msg);
                return exName + " 操作成功";
            });
        }

        /// <summary>
        /// 保存文件的附属信息：没有时添加，有时修改
        /// </summary>
        static void AddOrModifyFolderEx(BoxDataEntities db, string fileId, string exName, string msg)
        {
            // Saves at once, so callers need no SaveChanges of their own.
            var ex = db.SpaceFileEx.FirstOrDefault(r => r.SpaceFileId == fileId && r.Type == exName);
            if (ex == null)
                db.SpaceFileEx.AddObject(new SpaceFileEx { SpaceFileId = fileId, Type = exName, Value = msg });
            else
                ex.Value = msg;
            db.SaveChanges();
        }

        /// <summary>
        /// 用新的数据库上下文执行，返回的文字作为成功的消息
        /// </summary>
        static ActionResult DBCustom(Func<BoxDataEntities, object> func)
        {
            using (var db = NewDB)
            {
                var result = func(db);
                // An ActionResult from the delegate, such as a failure, is returned as is; a
                // string becomes the success message; anything else gives a success with a null
                // message.
                return result as ActionResult ?? ActionResult.Success(result as string, null);
            }
        }
        #endregion
    }
}

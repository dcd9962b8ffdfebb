/*
 * Stores and reads per-file extra attributes (tags, summary, open mode and folder upload rules)
 * for the space-file store. Each action takes its target from the request's "id" parameter and its
 * value from a posted form field. Tags and summary go through SaveFileEx, which writes a named
 * extension value via SpaceDAL inside a DBCustom callback. Open mode is written through SpaceDAL,
 * and folder rules are written straight to the SpaceFile row. GetFileExInfos gathers one file's
 * extension rows into a name-to-value dictionary, and FetchFileExs adds tag JSON for a batch of
 * files to an existing result.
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

namespace Lanrotec.Box.Services
{
    public class SpaceFileExService : ServiceBase
    {
        /// <summary>
        /// Shared by every action below to identify the target file or folder, read from the
        /// current request's "id" parameter.
        /// </summary>
        public static string RequestFileId
        {
            get
            {
                return Context.Params["id"].ToStringSafe();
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
            var query = from fe in db.View_FileTagList
                        join f in db.SpaceFile on fe.SpaceFile_ID equals f.SpaceFile_ID
                        join b in db.Bucket on f.Bucket_ID equals b.Bucket_ID
                        where spaceFileIds.Contains(fe.SpaceFile_ID)
                        select new
                        {
                            SpaceFile_ID = fe.SpaceFile_ID
                            ,
                            TagListJson = fe.TagListJson
                            ,
                            SecurityUser_ID = fe.SecurityUser_ID
                            ,
                            BucketVisitKey = b.VisitKey

                        };

            // The inner joins keep only tag rows whose file exists in SpaceFile and whose Bucket
            // row exists, and Contains limits them to the given ids.
            var files = query.ToList();

            // When no rows match, result.tag is left as it was rather than set to an empty list.
            if (files.HasItems())
            {
                var infos = new List<dynamic>();
                foreach (var f in files)
                {
                    // Each entry carries the file id and the tag JSON text as stored, without
                    // parsing it.
                    infos.Add(new
                    {
                        id = f.SpaceFile_ID,
                        tags = f.TagListJson
                    });
                }
                result.tag = infos;    //默认字段名 tag   
            }
        }        

        #region 操作
        /// <summary>
        /// 设置标签
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetTags()
        {
            string fileId = RequestFileId;
            string tagsJson = Context.PostParams["tags"].ToStringSafe();
            // The posted tag JSON is stored as text under the tag extension name.
            return SaveFileEx(fileId, FileExConstants.FILE_TAG_EX_NAME, tagsJson);            
        }

        /// <summary>
        /// 设置摘要
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetSummary()
        {
            string fileId = RequestFileId;
            string msg = Context.PostParams["msg"].ToStringSafe();
            return SaveFileEx(fileId, FileExConstants.FILE_SUMMARY_EX_NAME, msg);
        }

        /// <summary>
        /// 设置打开方式
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetOpenMessage()
        {
            string fileId = RequestFileId;
            string msg = Context.PostParams["msg"].ToStringSafe();
            return DBCustom((db) =>
            {
                // Only the exact value "open" turns browser opening on; any other value, including
                // an empty one, turns it off.
                bool openInBrower = msg == "open";
                return SpaceDAL.SetFileOpenMessage(db, fileId, openInBrower, CurrentEnvironment);
            });
        }

        /// <summary>
        /// 设置目录上传规则
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetDirUploadMessage()
        {
            string fileId = RequestFileId;
            string msg = Context.PostParams["msg"].ToStringSafe();
            // msg must be JSON with folderType and fileRename; for example
            // {"folderType":2,"fileRename":true} sets type 2 with renaming on conflict.
            var json = msg.ToDynamicJson();
            int folderType = json.folderType;
            bool fileRename = json.fileRename;
            // A folderType of zero or less is rejected before any database work.
            if (folderType <= 0)
            {
                return Failure("参数错误，请重试");
            }

            return DBCustom((db)=>
            {
                var folder = db.SpaceFile.FirstOrDefault(r => r.SpaceFile_ID == fileId);
                if (folder == null)
                {
                    return Failure("参数错误，请重试！");
                }
                else
                {
                    folder.FileRenameWhenConflict = fileRename;
                    folder.FolderType = folderType;

                    // Only these two columns are marked for update, so the other fields of the
                    // loaded row are not written.
                    db.SpaceFile.Update(folder, "FileRenameWhenConflict", "FolderType");
                    int aff = db.SaveChanges();

                    return "操作成功！";
                }
            });            
        }
        #endregion

        #region 获取
        /// <summary>
        /// 获取所有附属信息
        /// </summary>
        /// <returns></returns>
        public static ActionResult<Dictionary<string, dynamic>> GetFileExInfos()
        {
            var fileId = RequestFileId;
            return DBCustom((db)=>{

                var result = new Dictionary<string, dynamic>();
                
                //将所有附属属性收集返回
                var extends = db.SpaceFileEx.Where(r => r.SpaceFile_ID == fileId).Select(r => new { name = r.FileExType, value = r.ExValue });
                foreach (var ex in extends)
                {
                    // Dictionary.Add throws on a repeated key, so two extension rows with the same
                    // FileExType for one file make this call fail.
                    result.Add(ex.name, ex.value);
                }               
                

                return result;
            });
        }
        #endregion

        #region enc
        static ActionResult SaveFileEx(string fileId, string exName, string msg)
        {
            return DBCustom((db) =>
            {
                SpaceDAL.AddOrModifyFolderEx(db, fileId, exName, msg);
                // The success text starts with the extension name, so callers can tell which
                // attribute was saved.
                return exName + " 操作成功";
            });
        }
        #endregion
    }
}

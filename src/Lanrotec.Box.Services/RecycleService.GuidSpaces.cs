/*
 * Manages the recycle bin of a space: permanently deleting entries, emptying a whole space, and
 * restoring entries to their place. The static constructor installs a handler on
 * AppContext.OnDelSpaceFileLog that flags child files as deleted. DoDeleteAll triggers that
 * handler, lowers the site size for each entry that has a stored size, and then hands the ids to
 * DoDelete. DoDelete destroys the records in one context. Restore renames each item back, adds its
 * size and file count to the owning space, and writes name and submit logs.
 */
using System;
using System.Linq;
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Box.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Lanrotec.Core.Extended;

namespace Lanrotec.Box.Services
{
    public class RecycleService : ServiceBase
    {
        /// <summary>
        /// A static constructor runs once, before RecycleService is first used, so the handler is
        /// only registered after this type has been touched.
        /// </summary>
        static RecycleService()
        {
            Lanrotec.Core.AppContext.OnDelSpaceFileLog = (f) =>
            {
                // f gets a per-item action and an empty second callback; for each item a, every
                // child of a.SrcID in a.SpaceID is stamped with the same document, title, user and
                // time, and a missing UserID becomes Guid.Empty.
                f(a =>
                {
                    var file = new Lanrotec.Box.Core.FileService(a);
                    var files = file.GetChildren(true, a.SrcID, a.SpaceID);
                    foreach (var item in files)
                    {
                        item.Deleted = true;
                        item.DeleteDocID = a.DocID;
                        item.DeleteTime = DateTime.Now;
                        item.DeleteTitle = a.SrcName;
                        item.DeleteUserID = a.UserID ?? Guid.Empty;
                        item.DeleteUserName = a.UserName;
                    }
                    // One save per item commits all the child flags set above.
                    file.Context.SaveChanges();

                }, (d, s) => { });
            };
        }

        static IQueryable<Data.SpaceFile> GetIgnoreQueryFilter(IQueryable<Data.SpaceFile> query)
        {
            // The cast needs a DbQuery<SpaceFile>; any other IQueryable throws
            // InvalidCastException. Removing the query filters lets lookups reach rows the
            // context's filters would hide.
            query = ((DbQuery<Data.SpaceFile>)query).IgnoreQueryFilters();
            return query;
        }

        /// <summary>
        /// 彻底删除
        /// </summary>
        /// <returns></returns>
        public static ActionResult Delete()
        {
            string[] spaceFileIds = GetValues("spaceFileIds");

            DoDeleteAll(spaceFileIds);
            return ActionResult.RefreshResult;
        }

        /// <summary>
        /// 彻底删除
        /// </summary>
        /// <param name="spaceFileIds"></param>
        [SubmitLog(Description = "彻底删除文件或文件夹")]
        public static void DoDeleteAll(params string[] spaceFileIds)
        {
            // The deletion log handler runs before the size updates and before DoDelete destroys
            // any record.
            AppContext.HandlerDelSpaceFileLog(spaceFileIds);
            FileService fileService = new Core.FileService();
            foreach (var spaceFileId in spaceFileIds)
            {
                SpaceFileService service = new SpaceFileService();
                var spacefiles = service.Context.SpaceFiles.Where(a => a.SpaceFileID.ToString() == spaceFileId);
                spacefiles = GetIgnoreQueryFilter(spacefiles);
                var spacefile = spacefiles.FirstOrDefault();
                if (spacefile == null)
                    continue;
                // Entries without a stored size are skipped; text in strATTR_A that is not numeric
                // makes Convert.ToInt64 throw.
                if (spacefile.strATTR_A == null)
                    continue;
                // Example: Site 500 and strATTR_A "200" call UpdateSiteSize(300); a null Site
                // counts as 0, giving -200.
                fileService.UpdateSiteSize((spacefile.Site ?? 0) - Convert.ToInt64(spacefile.strATTR_A));

            }

            string[] spaceIds = GetValues("spaceIds");
            DoDelete(spaceIds, spaceFileIds);
        }


        /// <summary>
        /// 彻底删除
        /// </summary>
        /// <param name="spaceFileIds"></param>
        [SubmitLog(Description = "彻底删除文件或文件夹")]
        public static int DoDelete(string[] spaceIds, params string[] spaceFileIds)
        {
            {
                // All Destroy calls share one context, so a single SaveChanges commits them; its
                // return value is the number of state entries written.
                SpaceFileService service = new SpaceFileService();
                foreach (var spaceFileId in spaceFileIds)
                {
                    service.Destroy(spaceFileId);
                }

                return service.Context.SaveChanges();
            }
        }


        /// <summary>
        /// 清空回收站
        /// </summary>
        /// <returns></returns>
        [SubmitLog(Description = "清空回收站")]
        public static ActionResult Clear()
        {
            // Only one space is emptied, taken from the request value spaceId.
            string[] spaceIds = new string[] { GetString("spaceId") };

            SpaceFileService service = new SpaceFileService();

            // The ids are materialized into a dictionary before the loop, so the query completes
            // before Destroy changes the context; each value is the id's string form.
            service.Context.Set<Data.SpaceFile>().Where(a => a.SpaceID.ToString() == spaceIds[0]).Select(a => a.SpaceFileID).ToDictionary(a => a, a => a.ToString()).Each(id =>
            {
                service.Destroy(id.Value); // 彻底删除
            });
            service.Context.SaveChanges();


            return ActionResult.RefreshResult;
        }



        /// <summary>
        /// 从回收站还原
        /// </summary>
        /// <returns></returns>
        public static ActionResult Restore()
        {
            string[] spaceFileIds = GetValues("spaceFileIds");

            SpaceFileService service = new SpaceFileService();//回收站
            SpaceService spaceService = new SpaceService();//网盘数据库表
            NameService nameService = new NameService();//回收站名称
            PostService postService = new PostService();//回收站提交数据库

            PathService path = new PathService();//文件路径
            FileService fileService = new FileService();//文件操作
            FolderService folderService = new FolderService();//文件夹操作

            // Each id is restored separately; all work happens in the success callback, and the
            // callback for a missing entry does nothing.
            foreach (var spaceFileId in spaceFileIds)
            {

                //还原
                service.Restore(
                    (spaceFileId),
                    (a, b, s) =>//成功时
                    {
                        var spacefile = service.Context.SpaceFiles.FirstOrDefault(f => f.SpaceFileID.ToString() == spaceFileId);
                        //用户空间使用信息
                        Spaces space = spaceService.Context.Spaces.FirstOrDefault(s1 => s1.UserSpaceID == spacefile.UserSpaceID);
                        //还原文件路径
                        path = getPath(path, spacefile.Device.ToString());
                        // The restored path is the device segment, then Path, then SrcID.
                        path.Add(spacefile.Path.ToString());
                        path.Add(spacefile.SrcID.ToString());
                        //还原
                        if (spacefile.Type.ToString() == "File")//文件的恢复
                        {
                            //重命名的文件SpaceFile中名字,Document中无文件名
                            try
                            {
                                // With Path "p", Device "d" and SrcID "s", the name passed is
                                // "p/d/p/s". Any exception abandons this item before space usage
                                // or logs change.
                                fileService.Rename(spacefile.Path.ToString() + "/" + spacefile.Device.ToString() + "/" + spacefile.Path.ToString() + "/" + spacefile.SrcID.ToString(), spacefile.SpaceFileName);
                            }
                            catch(Exception eee)
                            {
                                return;
                            }
                            //修改空间使用大小
                            space.Site = (space.Site ?? 0) + (spacefile.Site ?? 0);
                            space.Files = space.Files + 1;
                        }
                        else//恢复文件夹
                        {
                            // If Path already contains the device followed by "/", the device
                            // segment is left empty, giving "p//p/s"; otherwise the name has the
                            // same shape as in the file case.
                            String split = spacefile.Path.ToString().IndexOf(spacefile.Device.ToString() + "/") >= 0 ?
                                    "" : spacefile.Device.ToString();
                            folderService.Rename(
                                spacefile.Path.ToString() + "/" + split + "/" + spacefile.Path.ToString() + "/" + spacefile.SrcID.ToString(),
                                    spacefile.SpaceFileName);

                            //Document未存储文件名信息，修改空间使用大小
                            if (path.ToString().Length > 0)
                            {
                                // The folder's size and file count come from the folder service
                                // for the built path, not from stored values.
                                space.Site = (space.Site ?? 0) + folderService.Space(path, true);
                                space.Files = space.Files + folderService.Files(path, true);
                            }
                        }

                        // Usage is saved before logging, so a failure in the log calls leaves the
                        // updated usage in place.
                        spaceService.Context.SaveChanges();

                        //写入文件操作日志
                        nameService.Rename((a.Shared ?? false) ? "spacefilename" : "fileshare", a.DocID, a.SrcName);//重命名
                        postService.Submit((a.Shared ?? false) ? "a_x_n_restore" : "a_s_x_restore", a.DocID, a.DocID.ToString(), b, true);
                        spaceService.Context.SaveChanges();

                    },
                    (b, s) =>//回收站文件已不存在，或从本地库中删除
                    {

                    });
            }
            return ActionResult.RefreshResult;

        }

        /// <summary>
        /// 转换：为文件或文件夹删除时专用
        /// </summary>
        /// <param name="path"></param>
        /// <param name="deviceid"></param>
        /// <returns></returns>
        private static PathService getPath(PathService path, String deviceid)
        {
            //还原文件路径
            path = new PathService();
            // The incoming path is discarded. A device of "FILES" maps to the segment "*", and any
            // other device id is used as it is.
            String shareConfigPath = "FILES";
            String xing = "*";
            if (deviceid == shareConfigPath)
            {
                path.Add(xing);
            }
            else
            {
                path.Add(deviceid);
            }
            return path;
        }
    }
}

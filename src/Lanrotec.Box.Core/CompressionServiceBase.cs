/*
 * Packages a user's selected space files and folders into a zip archive. It expands each selected
 * folder into its non-deleted descendants, saves a Compression record with one CompressionItems
 * row per selected item, and then builds the zip on a thread-pool thread. Compression opens the
 * data context and hands it to CreateCompression, which calls ResolvingFile recursively to collect
 * zip entries and the total byte size. ZipFile then writes progress into the saved record, so
 * callers read CompProgress, EndTime and Msg rather than wait on the returned object.
 */
using Lanrotec.Box.Data;
using Lanrotec.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Lanrotec.Box.Core.Compression;

namespace Lanrotec.Box.Core
{
    public class CompressionServiceBase : ServiceBase
    {
        public static Lanrotec.Box.Data.Compression Compression(IEnumerable<string> spaceFiles)
        {
            using (BoxDataEntities d = new BoxDataEntities())
            {
                return CreateCompression(d, spaceFiles);
            }
        }


        private static Lanrotec.Box.Data.Compression CreateCompression(BoxDataEntities d, IEnumerable<string> spaceFiles)
        {
            //得到未删除的文件与文件夹
            string[] ids = spaceFiles.ToArray();

            // Every requested id must be such an item or the allFiles[f] lookups below throw
            // KeyNotFoundException.
            var allFiles = (from f in d.SpaceFile
                            where (f.State & (int)FileState.Deleted) == 0 && ids.Contains(f.Id)
                            select f).ToDictionary(k => k.Id, k => k);

            List<CompressionItems> compItems = new List<CompressionItems>();
            List<ZipItem> zipItems = new List<ZipItem>();
            // Running Sum is what fills compItems and zipItems as a side effect, so it must finish
            // before the loop that saves the items.
            long allSize = (from f in ids
                            let file = allFiles[f]
                            select ResolvingFile(d, file, "", (path, zitem) =>
                            {
                                // Each entry is tagged with the selected top-level id f, even a
                                // file nested deep inside a selected folder.
                                compItems.Add(new CompressionItems()
                                {
                                    SpaceFileId = f,
                                    Name = path,
                                    Version = file.Version
                                });
                                zipItems.Add(zitem);
                            })).Sum();


            // The "N" format gives 32 hex digits with no dashes, used as the zip file name.
            string fileName = Guid.NewGuid().ToString("N");
            string zipPath = Path.Combine(MyContext.MyIOHelper.GetFilePath("compression"), fileName + ".zip");

            // PackageName uses the item's own name for a single selection, so folder "Docs" gives
            // "Docs.zip", and otherwise the GUID file name. LastVersion looks only at the selected
            // items, not their descendants.
            Lanrotec.Box.Data.Compression comp = new Lanrotec.Box.Data.Compression()
            {
                Id = IdManager.GeneralId(),
                CreateUserId = CurrentUserId,
                CreateTime = DateTime.Now,
                ItemCount = ids.Length,
                LastVersion = allFiles.Values.Max(f => f.Version),
                PackageName = (ids.Length == 1 ? allFiles[ids[0]].Name : fileName) + ".zip",
                Size = allSize,
                Path = zipPath
            };

            // 同一个文件只记录一次
            foreach (var item in compItems.GroupBy(i => i.SpaceFileId).Select(g => g.First()))
            {
                // ResolvingFile reports a folder before its children, so the first entry kept per
                // id is the selected item itself, with its own name as Name.
                item.CompId = comp.Id;
                d.CompressionItems.AddObject(item);
            }
            d.Compression.AddObject(comp);
            d.SaveChanges();

            // Queued only after SaveChanges, because ZipFile's update loads the record by Id in a
            // new context, and Single needs the row to be stored already.
            ThreadPool.QueueUserWorkItem((data) =>
            {
                ZipFile(comp.Id, zipItems, zipPath, allSize);
            });

            return comp;
        }

        /// <summary>
        /// 文件夹展开为其下的各项，路径为在包中的路径；返回文件的总大小
        /// </summary>
        private static long ResolvingFile(BoxDataEntities d, SpaceFile file, string parentPath, Action<string, ZipItem> onItem)
        {
            var path = parentPath + file.Name;
            if (file.Type == (int)FileTypes.Folder)
            {
                // The folder gets its own entry before its children, so an empty folder still
                // appears in the archive and adds nothing to the size.
                onItem(path, new ZipItem() { PathInZip = path, LastWriteTime = file.Version, IsFolder = true });
                var id = file.Id;
                // ToList finishes the child query before the recursive calls run their own queries
                // on the same context. For example, folder "A" holding "b.txt" of 10 bytes yields
                // entries "A" and "A/b.txt" and returns 10.
                return d.SpaceFile.Where(f => f.ParentId == id && (f.State & (int)FileState.Deleted) == 0).ToList()
                    .Sum(child => ResolvingFile(d, child, path + "/", onItem));
            }
            var fileId = file.FileId;
            // Single throws unless exactly one File row matches FileId. The entry reads its bytes
            // from that stored path.
            onItem(path, new ZipItem() { File = d.File.Where(f => f.Id == fileId).Select(f => f.Path).Single(), PathInZip = path, LastWriteTime = file.Version });
            return file.Size;
        }

        #region 将上传的文件保存到临时目录中并且压缩

        /// <summary>
        /// zipPath is the target zip path and totalSize is the expected total size in bytes; the
        /// progress is saved in CompProgress as a percentage.
        /// </summary>
        private static void ZipFile(string compId, IEnumerable<ZipItem> zipItems, string zipPath, long totalSize)
        {
            FileInfo file = new FileInfo(zipPath);
            Directory.CreateDirectory(file.DirectoryName);
            long done = 0;
            // Opens its own context for every write, because this runs on a pool thread after
            // Compression has already disposed the caller's context. It reloads the record by
            // compId each time.
            Action<Action<Lanrotec.Box.Data.Compression>> update = change =>
            {
                using (var d = new BoxDataEntities())
                {
                    change(d.Compression.Single(c => c.Id == compId));
                    d.SaveChanges();
                }
            };
            //每次压缩都是重新产生的对象 用完即释放
            var zip = new Zip();
            zip.OnProgress = (size, fileName) =>
            {
                // Progress is capped at 99 so that only success writes 100. For example, total 200
                // and done 150 give 75, and a total of 0 gives 99 at once.
                done += size;
                update(c => c.CompProgress = totalSize == 0 ? 99 : (int)Math.Min(99, done * 100 / totalSize));
            };
            try
            {
                zip.ZipFiles(zipItems, file.FullName, 6);
                update(c => { c.CompProgress = 100; c.EndTime = DateTime.Now; });
            }
            catch (Exception ex)
            {
                // On failure only Msg is set. CompProgress keeps its last value below 100, and
                // EndTime is not set.
                update(c => c.Msg = ex.Message);
            }
        }


        #endregion
        #region 得到包内的文件
        //得到指定id集合下以及所有下级文件夹下的文件/文件夹数据


        #region 取消压缩的包含文件夹的分支
        private static List<ZipItem> CollectZipItems(BoxDataEntities d, IEnumerable<string> spaceFiles, List<CompressionItems> compItems, out long totalSize)
        {
            string[] ids = spaceFiles.ToArray();
            var allFiles = d.SpaceFile.Where(fi => (fi.State & (int)FileState.Deleted) == 0 && ids.Contains(fi.Id)).ToDictionary(k => k.Id, k => k);

            List<ZipItem> zipItems = new List<ZipItem>();

            long allSize = (from fid in ids
                             let file = allFiles[fid]
                             select ResolvingFile(d, file, "", (path, zitem) =>
                             {
                                 //记录需要压缩的文件信息
                                 compItems.Add(new CompressionItems() { SpaceFileId = fid, Name = path, Version = file.Version });
                                 zipItems.Add(zitem);
                             })).Sum();
            totalSize = allSize;
            return zipItems;

        }

        #endregion



        #endregion
    }
}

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
            //得到状态正常类型文件夹的一个数据的集合
            int normalStatus = (int)ItemStatus.Normal;
            int folderType = (int)ItemType.Folder;
            string[] ids = spaceFiles.ToArray();

            // Only normal-status non-folder items are loaded, so every requested id must be such a
            // file or the allFiles[f] lookups below throw KeyNotFoundException.
            var allFiles = (from f in d.FileSystemItems
                            where f.Status == normalStatus && f.Type != folderType && ids.Contains(f.Id)
                            select new
                            {
                                f.Id,
                                f.ParentId,
                                f.Name,
                                IsFile = f.Type != folderType,
                                f.CreateTime,
                                Size = f.Size ?? 0,//文件夹暂定大小为0
                                f.LastUpdate,
                                f.CreatorId,
                                f.Md5
                            }).ToDictionary(k => k.Id, k => k);

            List<CompressionItems> compItems = new List<CompressionItems>();
            // Running Sum is what fills compItems as a side effect, so it must finish before the
            // loop that saves the items. A repeated id in the input adds its entry again.
            long allSize = (from f in ids
                            let file = allFiles[f]
                            select ReslovingFile(file, (path, zitem) =>
                            {
                                CompressionItems item = new CompressionItems()
                                {
                                    SpaceFileId = f,
                                    Name = file.Name,
                                    IsFile = file.IsFile,
                                    CreateTime = file.CreateTime,
                                    Size = file.Size,
                                    LastUpdate = file.LastUpdate,
                                    Path = path
                                };
                                compItems.Add(item);

                                return true;
                            })).Sum();


            // This query is deferred. It is only enumerated inside ZipFile on the worker thread,
            // which calls ReslovingFile a second time.
            IEnumerable<ZipItem> zipItems = (from f in ids
                                             let file = allFiles[f]
                                             from zip in ReslovingFile(file, (path, zitem) =>
                                             {
                                                 return zitem;
                                             })
                                             select zip);


            // The "N" format gives 32 hex digits with no dashes. The same name is used for the
            // temp zip path and for the stored ZipPath.
            string fileName = Guid.NewGuid().ToString("N");

            Lanrotec.Box.Data.Compression comp = new Lanrotec.Box.Data.Compression()
            {
                FileKey = K1(),
                CreatorId = Guid.Empty,
                CreatedTime = DateTime.Now,
                LastAccessTime = DateTime.Now,
                DataState = (int)DataState.Normal
            };

            string zipPath = Paths.CompressionTempFilePath + fileName + ".zip";

            // The archive is built in the background, so the record is saved and returned before
            // the zip file exists.
            ThreadPool.QueueUserWorkItem((data) =>
            {
                ZipFile(comp, zipItems, zipPath, allSize);
            });

            // Keyed by SpaceFileId, so a file requested more than once reuses the first entry's
            // mark code and Md5 instead of creating a new point.
            Dictionary<String, MarkCode> mdupicate = new Dictionary<String, MarkCode>();

            compItems.ForEach(item =>
            {
                if (d.CompressionItems.Count(m => m.CompId == item.CompId && m.SpaceFileId == item.SpaceFileId) <= 0)
                {
                    item.Id = K4();
                    item.CompId = comp.Id;
                    MarkCode mCode;
                    if (mdupicate.TryGetValue(item.SpaceFileId, out mCode))
                    {
                        item.MarkCode = mCode.MarkCode;
                        item.Md5 = mCode.Md5;
                    }
                    else
                    {
                        // The point's Id becomes the storage mark shared by every repeat of this
                        // file.
                        point pp = new point(Paths.CompressionPath + item.Path);
                        mdupicate.Add(item.SpaceFileId, new MarkCode()
                        {
                            MarkCode = pp.Id,
                            Md5 = item.Md5,
                            Path = pp
                        });
                        item.MarkCode = pp.Id;
                    }


                    d.CompressionItems.Add(item);
                }
            });

            // The stored size is the summed size of all files, the same value passed to ZipFile as
            // the expected total.
            comp.Size = allSize;
            comp.ZipPath = fileName;

            d.Compressions.Add(comp);
            d.SaveChanges();

            return comp;
        }

        #region 将上传的文件保存到临时目录中并且压缩

        /// <summary>
        /// f is the target zip path and o is the expected total size in bytes handed to SaveTo.
        /// </summary>
        private static void ZipFile(Lanrotec.Box.Data.Compression comp, IEnumerable<ZipItem> zipItems, string f, long o)
        {
            FileInfo file = new FileInfo(f);
            //每次压缩都是重新产生的对象 用完即释放
            using (Archives archive = new Archives(file.FullName, (total, fileName) =>
            {
                // Converts bytes to MB at two decimals, e.g. 1572864 bytes gives 1.5.
                double t = Math.Round(total * 1.0 / (1024 * 1024), 2);
                Console.WriteLine("压缩文件:{0},大小:{1}MB", fileName, t);

                return true;
            }))
            {
                foreach (ZipItem item in zipItems)
                {
                    archive.Add(item.Path, item.ArchivePath);
                }
                archive.SaveTo(file, o);

                // Only checks whether the target file was written after SaveTo.
                if (!file.Exists)
                {
                    Dispose<Archives>(archive);
                }
            }
        }


        #endregion
        #region 得到包内的文件
        //得到指定id集合下以及所有下级文件夹下的文件/文件夹数据


        #region 取消压缩的包含文件夹的分支
        private static List<ZipItem> CollectZipItems(BoxDataEntities d, IEnumerable<string> spaceFiles, List<CompressionItems> compItems, out long f)
        {
            int normalStatus = (int)ItemStatus.Normal;
            int folderType = (int)ItemType.Folder;

            string[] ids = spaceFiles.ToArray();



            var allFiles = (from fi in d.FileSystemItems
                            where fi.Status == normalStatus && fi.Type != folderType && ids.Contains(fi.Id)
                            select new
                            {
                                fi.Id,
                                fi.ParentId,
                                fi.Name,
                                IsFile = fi.Type != folderType,
                                fi.CreateTime,
                                Size = fi.Size ?? 0,//文件夹暂定大小为0
                                fi.LastUpdate,
                                fi.CreatorId,
                                fi.Md5
                            }).ToDictionary(k => k.Id, k => k);

            List<ZipItem> zipItems = new List<ZipItem>();

            // Each callback adds one CompressionItems and one ZipItem together, so the two lists
            // stay index-aligned.
            long _allSize = (from fid in ids
                             let file = allFiles[fid]
                             select ReslovingFile(file, (path, zitem) =>
                             {
                                 //记录需要压缩的文件信息
                                 CompressionItems item = new CompressionItems()
                                 {
                                     SpaceFileId = fid,
                                     Name = file.Name,
                                     IsFile = file.IsFile,
                                     CreateTime = file.CreateTime,
                                     Size = file.Size,
                                     LastUpdate = file.LastUpdate,
                                     Path = path
                                 };
                                 compItems.Add(item);
                                 zipItems.Add(zitem);

                                 return true;
                             })).Sum();
            // The out value is the total size of the requested files in bytes.
            f = _allSize;
            return zipItems;

        }

        #endregion



        #endregion
    }
}

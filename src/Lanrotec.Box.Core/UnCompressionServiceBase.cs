using Lanrotec.Box.Data;
using Lanrotec.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 解压：把空间中的 zip 文件解压到文件夹，包内的目录结构不变；进度记在 UnCompression 中(以 zip 文件为键)
    /// </summary>
    public class UnCompressionServiceBase : ServiceBase
    {
        /// <summary>
        /// Returns the progress record at 0% while the extraction runs in the background.
        /// </summary>
        public static Lanrotec.Box.Data.UnCompression UnCompression(string spaceFileId, string toFolderId, string password)
        {
            var userId = CurrentUserId;
            // Built directly, so this always uses the default connection and ignores
            // MyData.SetConnection.
            using (BoxDataEntities d = new BoxDataEntities())
            {
                var zipFile = d.SpaceFile.FirstOrDefault(f => f.Id == spaceFileId && (f.State & (int)FileState.Deleted) == 0);
                if (zipFile == null || !d.SpaceFile.Any(f => f.Id == toFolderId && f.Type == (int)FileTypes.Folder && (f.State & (int)FileState.Deleted) == 0))
                    throw new MessageException("#record not find");
                var fileId = zipFile.FileId;
                string zipPath = d.File.Where(f => f.Id == fileId).Select(f => f.Path).Single();

                // One record per zip file, so a repeated request overwrites the earlier progress
                // and message.
                var un = d.UnCompression.FirstOrDefault(u => u.FileId == spaceFileId);
                if (un == null)
                    d.UnCompression.AddObject(un = new Lanrotec.Box.Data.UnCompression() { FileId = spaceFileId });
                un.UnCompressionUserId = userId;
                un.ToPath = toFolderId;
                un.UnCompressionTime = un.LastReadTime = DateTime.Now;
                un.CompressionSize = zipFile.Size;
                un.UnCompressionSize = 0;
                un.Password = password;
                un.UnCompressionProgress = 0;
                un.Msg = null;
                d.SaveChanges();

                // Logged before extraction starts, so the entry exists even if the extraction
                // fails.
                LogServiceBase.AddLog(DataTypes.SpaceFile, spaceFileId, ActionTypes.UnCompression, userId, zipFile.Name);
                // 在后台解压，先返回记录
                ThreadPool.QueueUserWorkItem((data) =>
                {
                    UnZipFile(spaceFileId, zipPath, toFolderId, password, userId);
                });
                return un;
            }
        }

        /// <summary>
        /// 解压的进度：UnCompressionProgress 为百分比，出错时 Msg 为错误信息
        /// </summary>
        public static Lanrotec.Box.Data.UnCompression GetUnCompression(string spaceFileId)
        {
            using (BoxDataEntities d = new BoxDataEntities())
            {
                var un = d.UnCompression.FirstOrDefault(u => u.FileId == spaceFileId);
                if (un == null)
                    throw new MessageException("#record not find");
                un.LastReadTime = DateTime.Now;
                d.SaveChanges();
                return un;
            }
        }

        private static void UnZipFile(string spaceFileId, string zipPath, string toFolderId, string password, string userId)
        {
            // Each change uses a fresh context and is saved at once, so GetUnCompression sees the
            // progress while the work is still running.
            Action<Action<Lanrotec.Box.Data.UnCompression>> update = change =>
            {
                using (var d = new BoxDataEntities())
                {
                    change(d.UnCompression.Single(u => u.FileId == spaceFileId));
                    d.SaveChanges();
                }
            };
            try
            {
                using (var zip = new ZipFile(zipPath))
                {
                    if (!string.IsNullOrEmpty(password))
                        zip.Password = password;
                    var entries = zip.Cast<ZipEntry>().ToList();
                    // Progress is based on uncompressed entry sizes. Example: all = 400 and done =
                    // 100 gives 25. It is capped at 99, and 100 is written only after every entry.
                    long all = entries.Sum(e => e.Size), done = 0;
                    update(u => u.UnCompressionSize = all);
                    // 包内路径 → 文件夹Id
                    var folders = new Dictionary<string, string>() { { "", toFolderId } };
                    foreach (var entry in entries)
                    {
                        var names = entry.Name.Replace('\\', '/').Trim('/').Split('/');
                        // For "a/b/c.txt" the folders a and a/b are created and c.txt is the file
                        // name. A directory entry uses all its parts, so empty folders are still
                        // created.
                        var parentId = GetFolder(folders, names.Take(entry.IsDirectory ? names.Length : names.Length - 1).ToArray(), userId);
                        if (!entry.IsFile)
                            continue;
                        SaveFile(zip, entry, parentId, names.Last(), userId);
                        done += entry.Size;
                        update(u => u.UnCompressionProgress = all == 0 ? 99 : (int)Math.Min(99, done * 100 / all));
                    }
                }
                update(u => u.UnCompressionProgress = 100);
            }
            catch (Exception ex)
            {
                // On failure only Msg is set, so progress stays below 100. Files saved before the
                // failure remain.
                update(u => u.Msg = ex.Message);
            }
        }

        /// <summary>
        /// 包内的文件夹：同一父文件夹下已有同名文件夹时用它，否则新建
        /// </summary>
        private static string GetFolder(Dictionary<string, string> folders, string[] names, string userId)
        {
            // The dictionary caches folders for this extraction, so each path is looked up in the
            // database only once.
            string path = "", parentId = folders[""];
            foreach (var name in names)
            {
                path += "/" + name;
                string id;
                if (!folders.TryGetValue(path, out id))
                {
                    using (var d = new BoxDataEntities())
                    {
                        var pid = parentId;
                        // An existing folder with the same name is reused, so extracting twice
                        // merges the folders. Files are not merged: each run adds new entries.
                        var folder = d.SpaceFile.FirstOrDefault(f => f.ParentId == pid && f.Name == name && f.Type == (int)FileTypes.Folder && (f.State & (int)FileState.Deleted) == 0);
                        if (folder == null)
                        {
                            var parent = d.SpaceFile.Single(f => f.Id == pid);
                            // The new folder goes in its parent's space.
                            folder = new SpaceFile() { Id = IdManager.FolderId(), Name = name, ParentId = pid, SpaceID = parent.SpaceID, Type = (int)FileTypes.Folder,
                                State = (int)FileState.Normal, UserId = userId, Time = DateTime.Now, Version = DateTime.Now, ContentVersion = DateTime.Now };
                            d.SpaceFile.AddObject(folder);
                            d.SaveChanges();
                        }
                        folders[path] = id = folder.Id;
                    }
                }
                parentId = id;
            }
            return parentId;
        }

        /// <summary>
        /// 包内的文件存到存储中，再放进文件夹
        /// </summary>
        private static void SaveFile(ZipFile zip, ZipEntry entry, string folderId, string name, string userId)
        {
            var file = new Lanrotec.Box.Data.File() { Id = IdManager.GeneralId(), UserId = userId, Size = entry.Size, UploadSize = entry.Size };
            using (var d = new BoxDataEntities())
            {
                StoreCenter.SaveFile(d, file);
            }
            // file.Path must have been filled by StoreCenter.SaveFile, and its directory may not
            // exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file.Path));
            using (var input = zip.GetInputStream(entry))
            using (var output = System.IO.File.Create(file.Path))
            {
                input.CopyTo(output);
            }
            string extension;
            var type = FileType.GetType(name, out extension);
            // Upload enforces the space size and throws when it is full, which ends the whole
            // extraction through the catch in UnZipFile. The stored physical file has already been
            // written by then.
            SpaceCenter.Upload(folderId, new SpaceFile() { Id = IdManager.FileId(), Name = name, FileId = file.Id, Size = entry.Size, Extension = extension, Type = (int)type, UserId = userId });
        }
    }
}

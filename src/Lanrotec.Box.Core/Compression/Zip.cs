/*
 * Builds ZIP archives with SharpZipLib from a single file, a whole folder or a caller-made list of
 * ZipItem entries. ZipFile and ZipDir both turn their input into a ZipItem list and pass it to
 * ZipFiles. ZipFiles writes folder entries and file contents in list order and reports each
 * written file through OnProgress. For a folder, GetZipFiles stores the folder's parent in
 * rootParentDir and walks the tree with GetFileList and GetFile. Every entry is named relative to
 * that parent, so the folder itself becomes the archive's top level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace Lanrotec.Box.Core.Compression
{
    /// <summary>
    /// File is the source path on disk and PathInZip the entry name. Folder items become empty
    /// entries named PathInZip plus "/", and their File is not read.
    /// </summary>
    public class ZipItem
    {
        public string File;
        public string PathInZip;
        public DateTime LastWriteTime;
        public bool IsFolder;
    }
    public class Zip
    {
        /// <summary>
        /// 压缩进度通知
        /// </summary>
        public Action<long, string> OnProgress;

        private string rootParentDir;

        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="compressionFile"></param>
        /// <param name="zipedFile"></param>
        /// <param name="compressionLevel"></param>
        public void ZipFile(string compressionFile, string zipedFile, int compressionLevel)
        {
            var fi = new FileInfo(compressionFile);
            var filelist = new List<ZipItem>();
            // The entry name is the bare file name, so the file sits at the archive's top level.
            filelist.Add(new ZipItem()
            {
                File = fi.FullName,
                PathInZip = fi.Name,
                LastWriteTime = fi.LastWriteTime
            });
            ZipFiles(filelist, zipedFile, compressionLevel);
        }
        /// <summary>
        /// 压缩整个文件夹
        /// </summary>
        /// <param name="compressionDir"></param>
        /// <param name="zipedFile"></param>
        /// <param name="compressionLevel"></param>
        public void ZipDir(string compressionDir, string zipedFile, int compressionLevel)
        {
            var filelist = GetZipFiles(compressionDir);
            ZipFiles(filelist, zipedFile, compressionLevel);
        }

        /// <summary>
        /// 压缩指定的多个文件和文件夹
        /// </summary>
        /// <param name="compressionfiles"></param>
        /// <param name="zipedFile"></param>
        /// <param name="compressionLevel"></param>
        public void ZipFiles(IEnumerable<ZipItem> compressionfiles, string zipedFile, int compressionLevel)
        {
            //压缩文件为最低兼容模式
            Crc32 crc = new Crc32();
            ZipOutputStream s = new ZipOutputStream(File.Create(zipedFile)); 
            s.SetLevel(compressionLevel);

            compressionfiles.ToList().ForEach(o =>
            {
                if (o.IsFolder)
                {
                    s.PutNextEntry(new ZipEntry(o.PathInZip + "/"));
                }
                else
                {
                    using (FileStream fs = File.OpenRead(o.File))
                    {
                        // Each file is read whole into memory. Its CRC-32 and size are set on the
                        // entry before it is written.
                        byte[] buffer = new byte[fs.Length];
                        fs.Read(buffer, 0, buffer.Length);
                        ZipEntry entry = new ZipEntry(o.PathInZip);
                        entry.DateTime = o.LastWriteTime;
                        entry.Size = fs.Length;
                        fs.Close();
                        crc.Reset();
                        crc.Update(buffer);
                        entry.Crc = crc.Value;
                        s.PutNextEntry(entry);
                        s.Write(buffer, 0, buffer.Length);
                        // Progress is reported per file with that file's byte count; folder
                        // entries report nothing.
                        if (OnProgress != null) OnProgress(buffer.Length, o.PathInZip);
                    }
                }
            });

            s.Finish();
            s.Close();
        }

        /// <summary>
        /// Items come in this order: the top folder, then each subfolder tree (folder, its
        /// subfolders, its files), then the top folder's own files. Creating fi also sets the
        /// folder's last write time on disk to now, which becomes the top entry's date.
        /// </summary>
        private List<ZipItem> GetZipFiles(string compressionDir)
        {
            //获得压缩源文件夹的父目录，在压缩时使用
            var fi = new DirectoryInfo(compressionDir)
            {
                LastWriteTime = DateTime.Now
            };
            DirectoryInfo parentDir = fi.Parent;
            // The trim matters at a drive root. For C:\docs the parent is "C:\", trimmed to "C:",
            // so "C:\docs\a.txt" becomes "docs\a.txt". A drive root itself has no parent, so
            // parentDir is null there and this line throws.
            rootParentDir = parentDir.FullName.TrimEnd('\\');

            var filesList = new List<ZipItem>();

            //生成目录
            filesList.Add(new ZipItem()
            {
                File = compressionDir,
                PathInZip = fi.FullName.Replace(rootParentDir + "\\", String.Empty),
                LastWriteTime = fi.LastWriteTime,
                IsFolder = true
            });
            try
            {
                //如果当前文件夹不为空，则递归子目录
                DirectoryInfo[] dirsInfo = fi.GetDirectories();
                if (dirsInfo.Length != 0)
                    GetFileList(dirsInfo, filesList);
                //在当前文件夹下创建压缩文件
                GetFile(fi, filesList);
            }
            catch (Exception e1)
            {
                throw e1;
            }
            return filesList;
        }

        private void GetFileList(DirectoryInfo[] compressionDirs, List<ZipItem> filesList)
        {
            Array.ForEach(compressionDirs, cp =>
            {
                filesList.Add(new ZipItem()
                {
                    File = cp.FullName,
                    PathInZip = cp.FullName.Replace(rootParentDir + "\\", String.Empty),
                    LastWriteTime = cp.LastWriteTime,
                    IsFolder = true
                });

                if (cp.GetDirectories().Length != 0)
                    GetFileList(cp.GetDirectories(), filesList);
                GetFile(cp, filesList);

            });
        }

        private void GetFile(DirectoryInfo directory, List<ZipItem> filesList)
        {
            FileInfo[] files = directory.GetFiles();

            // A folder with no files gets one more folder item, with the same PathInZip as the one
            // its caller added.
            if (files.Length == 0)
            {
                filesList.Add(new ZipItem()
                {
                    File = directory.FullName + "\\",
                    PathInZip = directory.FullName.Replace(rootParentDir + "\\", String.Empty),
                    LastWriteTime = directory.LastWriteTime,
                    IsFolder = true,
                });
            }

            Array.ForEach(files, fsi =>
            {
                filesList.Add(new ZipItem()
                {
                    File = fsi.FullName,
                    PathInZip = fsi.FullName.Replace(rootParentDir + "\\", String.Empty),
                    LastWriteTime = fsi.LastWriteTime,
                });

                //重写ZipStrings.CodePage属性的值
                ZipStrings.CodePage = System.Text.Encoding.GetEncoding("gb2312").CodePage;
            });
        }
    }
}

/*
 * Static file-record operations, each opening its own database context from NewDB and disposing it
 * when done. Lookups use LINQ, while the Update and Delete extension calls act on the filtered
 * rows in the database without loading entities first. Delete reads the store id and path, removes
 * the disk file, deletes the row, and then passes the same context to StoreCenter for the store's
 * usage.
 */
using System.Linq;
using EntityFramework.Extensions;
using Lanrotec.Box.Core;
using Lanrotec.Core.IO;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Services {
    /// <summary>
    /// Box资源服务类
    /// </summary>
    public class FileService : ServiceBase {
        /// <summary>
        /// 服务接口,根据MD5获取资源
        /// </summary>
        /// <param name="md5"></param>
        /// <returns></returns>
        public static File GetFileByMD5(string md5) {
            using (var db = NewDB) {
                // Returns null when no row has this MD5; with duplicates, any one match is
                // returned.
                return db.File.FirstOrDefault(f => f.MD5 == md5);
            }
        }

        /// <summary>
        /// 服务接口,保存文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static File Create(File file) {
            StoreCenter.ReSaveFile(file);
            return file;
        }

        /// <summary>
        /// 服务接口,更新文件上传大小
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="uploadSize"></param>
        public static void UpdateFileUploadedSize(string fileId, long uploadSize) {
            using (var db = NewDB) {
                // A single set-based update; if no row has this id, nothing changes and no error
                // is raised.
                db.File.Where(f => f.Id == fileId)
                    .Update(f => new File { UploadSize = uploadSize });
            }
        }

        /// <summary>
        /// 服务接口,更新文件类型
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="type"></param>
        public static void SetFileType(string fileId, Lanrotec.Core.IO.FileExtensions type) {
            using (var db = NewDB) {
                // The enum is stored as its integer value in ExtensionValue.
                var tValue = (int)type;
                db.File.Where(f => f.Id == fileId)
                    .Update(f => new File { ExtensionValue = tValue });
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="id"></param>
        public static void Delete(string id) {
            string storeId;
            // First throws when no row has this id, so nothing is deleted in that case.
            using (var db = NewDB) {
                //避免大量数据取出删除,只取出storeId
                storeId = db.File.Where(f => f.Id == id)
                    .Select(f => f.StoreId)
                    .First();
                // 存储中的文件一并删除
                var path = db.File.Where(f => f.Id == id).Select(f => f.Path).First();
                // The disk file is deleted only for a non-empty path that exists, and before the
                // row is removed.
                if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path)) System.IO.File.Delete(path);
                db.File.Where(f => f.Id == id).Delete();
                // Runs after the row's delete, sharing this context.
                StoreCenter.UpdateStoreUsed(db, storeId);
            }
        }
    }
}

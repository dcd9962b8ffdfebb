/*
 * Keeps a store's used space in step with its files. SaveFile gets a store from PickStore, checks
 * that the file fits, adds its size to Used, sets the store and path, and then saves the store and
 * the new file in one SaveChanges. UpdateStoreUsed recomputes Used from the file rows, and
 * ReSaveFile runs SaveFile in a new context.
 */
using System;
using System.Linq;
using Lanrotec.Box.Data;
using System.IO;

namespace Lanrotec.Box.Core
{
    public class StoreCenter
    {
        /// <summary>
        /// 刷新存储已用空间
        /// </summary>
        public static void UpdateStoreUsed(BoxDataEntities db, params string[] storeIds)
        {
            foreach (var storeId in storeIds)
            {
                // The cast to long? lets the sum over a store with no files come back as null
                // instead of failing. The ?? 0 gives 0 for an empty store.
                var used = db.File.Where(f => f.StoreId == storeId).Sum(f => (long?)f.Size) ?? 0L;
                // Ids with no matching store are skipped. Each store found is saved on its own.
                var store = db.Store.SingleOrDefault(s => s.Id == storeId);
                if (store != null)
                {
                    store.Used = used;
                    db.SaveChanges();
                }



            }

        }

        /// <summary>
        /// 选择存储：没有指定时取可用空间最多的未停用存储
        /// </summary>
        public static Store PickStore(BoxDataEntities db, Lanrotec.Box.Data.File file)
        {
            // A file that already names a store gets that store even if it is disabled. Capacity
            // is checked later, in SaveFile.
            if (!string.IsNullOrEmpty(file.StoreId))
                return db.Store.SingleOrDefault(o => o.Id == file.StoreId);
            // Gives null when no store is enabled.
            return db.Store.Where(o => !o.IsDisabled).OrderByDescending(o => o.Size - o.Used).FirstOrDefault();
        }

        public static void SaveFile(BoxDataEntities db, Lanrotec.Box.Data.File file)
        {
            var fs = PickStore(db, file);
            if (fs == null)
            {
                throw new Exception("无效的存储");
            }
            if (fs != null)
            {
                var size = file.Size;
                // With Size 100 and Used 90, a 20-byte file throws, while a 10-byte file fits
                // exactly.
                if (fs.Used + size > fs.Size)
                {
                    throw new Exception("超出存储限制");
                }
                fs.Used += size;
                // 文件保存在存储目录下，按年月分目录
                file.StoreId = fs.Id;
                // A preset Path is kept.
                if (string.IsNullOrEmpty(file.Path))
                    file.Path = Path.Combine(fs.Path, DateTime.Now.ToString("yyyyMM"), file.Id);
            }
            db.File.AddObject(file);
            db.SaveChanges();
        }
        public static void ReSaveFile(Lanrotec.Box.Data.File file)
        {
            using (var db = new BoxDataEntities())
            {
                SaveFile(db, file);
            }


        }



    }
}

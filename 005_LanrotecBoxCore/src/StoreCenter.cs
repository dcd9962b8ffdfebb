using System;
using System.Linq;
using Lanrotec.Box.Data;
using System.IO;
using EntityFramework.Extensions;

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
                // The cast to long? lets the sum over an owner with no files come back as null
                // instead of failing. The ?? 0 gives 0 for a store with no owners.
                var used = db.Owner.Where(o => o.FileStoreId == storeId).Select(o => o.Files.Sum(f => (long?)f.Size)).Sum() ?? 0L;
                // This bulk update runs directly in the database, so it needs no SaveChanges call.
                db.Owner_FileStore_Info.Where(fs => fs.Id == storeId).Update(fs => new Owner_FileStore_Info { UsedFlow = used });



            }

        }
        public static void SaveFile(BoxDataEntities db, Lanrotec.Box.Data.File file)
        {
            var fs = db.Owner_FileStore_Info.SingleOrDefault(o => o.Id == file.Owner.FileStoreId);
            if (fs == null)
            {
                throw new Exception("无效的存储");
            }
            if (fs != null)
            {
                var size = file.Versions.Sum(v => v.Size);
                // A file that fills the quota exactly is accepted. With 90 used of 100, a size of
                // 10 passes and 11 is refused.
                if (fs.UsedFlow + size > fs.FlowQuota)
                {
                    throw new Exception("超出存储限制");
                }
                // The raised usage is saved by the same SaveChanges call that inserts the file.
                fs.UsedFlow += size;
            }
            db.Files.Add(file);
            db.SaveChanges();
        }
        public static void ReSaveFile(Lanrotec.Box.Data.File file)
        {
            using (var db = new BoxDataEntities(file.FileSystemId))
            {



                var fs = db.Owner_FileStore_Info.SingleOrDefault(o => o.Id == file.Owner.FileStoreId);

                if (fs == null)
                {
                    new Exception("无效的存储");
                }
                if (fs != null)
                {
                    var size = (long)file.Versions.Sum(ob=>ob.Size);
                    var oldStoreId = file.Owner.FileStoreId;
                    if (fs.UsedFlow + size > fs.FlowQuota)
                    {
                        throw new Exception("超出存储限制");
                    }
                    fs.UsedFlow += size;
                    // The owner is loaded through this context, so the added file refers to a user
                    // this context tracks.
                    file.Owner = db.Users.Single(u=>u.Id == file.Owner.Id);
                    db.Files.Add(file);
                    db.SaveChanges();
                }


            }


        }



    }
}

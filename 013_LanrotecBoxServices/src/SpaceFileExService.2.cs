using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Box.Core;
using System.Web;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public class SpaceFileExService : ServiceBase
    {
        public static Lanrotec.Core.Ajax.ActionResult SetTags()
        {
            var field = new { fileId = Request["fileId"] };
            SpaceFileService.CheckAuth();
            if (string.IsNullOrEmpty(field.fileId))
                return Lanrotec.Core.Ajax.ActionResult.Faild();
            var tArray = (RForm["Tags"] ?? "").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select((string tag) => tag.Trim()).ToArray();

            using (var db = NewDB)
            {
                using (var t = BoxTransaction.CreateTransaction(db))
                {
                    string str = tArray.Join();

                    var ex = db.SpaceFileEx.FirstOrDefault((SpaceFileEx en) => en.SpaceFileId == field.fileId && en.Type == SpaceFileEx.TagsType);
                    if (ex == null)
                    {
                        if (tArray.Length != 0)
                        {
                            ex = new SpaceFileEx() { SpaceFileId = field.fileId, Type = SpaceFileEx.TagsType, Value = str };
                            db.SpaceFileEx.AddObject(ex);
                        }
                    }
                    else if (ex.Value == str)
                    {
                        return Lanrotec.Core.Ajax.ActionResult.Success();
                    }
                    else
                    {
                        if (ex.Value != null)
                            TagService.AddFileCount(ex.Value.Split(','), -1);
                        if (tArray.Length == 0)
                        {
                            db.SpaceFileEx.Delete(en => en.SpaceFileId == field.fileId && en.Type == SpaceFileEx.TagsType);
                        }
                        else
                            ex.Value = str;
                    }
                    if (tArray.Any())
                        TagService.AddFileCount(tArray, 1);
                    db.SaveChanges();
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
            var summary = RForm["summary"];
            using (var db = NewDB)
            {
                if (string.IsNullOrEmpty(summary))
                {
                    db.SpaceFileEx.Delete(en => en.SpaceFileId == field.fileId && en.Type == SpaceFileEx.SummaryType);
                    return Lanrotec.Core.Ajax.ActionResult.Success();
                }

                var ex = db.SpaceFileEx.FirstOrDefault((SpaceFileEx en) => en.SpaceFileId == field.fileId && en.Type == SpaceFileEx.SummaryType);
                if (ex != null)
                {
                    ex.Value = summary;
                }
                else
                {
                    ex = new SpaceFileEx() { SpaceFileId = field.fileId, Type = SpaceFileEx.SummaryType, Value = summary };
                    db.SpaceFileEx.AddObject(ex);
                }
                db.SaveChanges();
                return Lanrotec.Core.Ajax.ActionResult.Success();
            }
        }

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
                var result = db.SpaceFileEx.Where(en => en.SpaceFileId == field.fileId && field.keys.Contains(en.Type)).Select(en => new { en.Type, en.Value }).ToDictionary((o) => o.Type, o => o.Value);
                return Lanrotec.Core.Ajax.ActionResult<Dictionary<string, string>>.Success(result);
            }
        }
    }
}

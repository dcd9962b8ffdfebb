using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lanrotec.Box.Services
{
    public class SkinService : ServiceBase
    {
        public static ActionResult Skins()
        {
            string currentSkin = Config.Get("Skin");
            List<qv<string, string, string, string>> value = (from dir in Directory.GetDirectories(Up.Mapped("/skins"), "*", SearchOption.TopDirectoryOnly)
                                                              where Files.Exists(dir.TrimEnd(Conv.ToCharArray("\\")) + "\\style.css")
                                                              select ReadSkin(dir) into comment
                                                              where comment != null
                                                              orderby comment.index_0
                                                              select comment).ToList();
            return ActionResult.SuccessStatus(JsonTo.ToJson(new
            {
                current = currentSkin,
                data = value.Select(delegate (qv<string, string, string, string> skin)
                {
                    // Splits the block on CRLF only, so a block with bare LF line endings yields
                    // one long entry rather than one entry per line.
                    var result = from item in skin.index_0.Split(new string[]
                    {
                       "\r\n"
                    }, StringSplitOptions.RemoveEmptyEntries).Select(delegate (string o)
                    {
                        // Reads lines shaped like "@hl: value;" into a name and a value; entries
                        // that yield no name are dropped by the name filter below.
                        var result2 = Strings.Match(o, "^@(\\w+)\\s*:\\s*([\\s\\S\\r\\n]+)\\s*;$", "im", false);
                        return new
                        {
                            name = result2.index_0,
                            value = result2.index_1
                        };
                    })
                                 where item.name != null
                                 group item by item.name into var_group
                                 select new
                                 {
                                     // Grouping by name merges repeated definitions, so the target
                                     // dictionary below can never hit a duplicate key.
                                     key = var_group.Key,
                                     val = var_group.Select(var_item =>
                                     {
                                         string val = var_item.value;
                                         // A value that contains both "(" and ")" is cut down
                                         // using the first "(" and first ")" positions.
                                         if (val.InStr("(") && val.InStr(")"))
                                         {
                                             val = val.Substr(val.IndexOf("("), val.IndexOf(")") + 1);
                                         }
                                         // Values beginning with '"> or "> are replaced with an
                                         // empty string.
                                         if (val.StartWith("'\">") || val.StartWith("\">"))
                                         {
                                             val = "";
                                         }
                                         return val;
                                     }).Join(" ")
                                 };
                    var source = result.ToList();
                    return new
                    {
                        folder = Path.GetFileName(skin.arr_url),
                        path = skin._0,
                        description = skin._1,
                        variables = source.Where(va => va.key == "hl")
                            .Concat(source.Where(va => va.key == "bg"))
                            .Concat(source.Where(va => va.key != "hl" && va.key != "bg")).ToList()
                       , target = source.ToDictionary(group => group.key, group => group.val)
                    };
                })
            }));
        }

        public static ActionResult Set()
        {
            string text = MyRequest.RequestString("skinName");
            List<qv<string, string, string, string>> list = Directory.GetDirectories(Up.Mapped("/skins"), "*", SearchOption.TopDirectoryOnly)
                .Where(dir => Files.Exists(dir.TrimEnd(Conv.ToCharArray("\\")) + "\\style.css"))
                .Select(dir => ReadSkin(dir))
                .Where(skin => skin != null)
                .ToList();
            // Matches against the folder name, since arr_url holds the skin's directory and
            // GetFileName returns its last segment.
            if (!list.Select(th => Path.GetFileName(th.arr_url)).Contains(text))
            {
                return ActionResult.FailInfo("皮肤不存在");
            }
            Config.Set("Skin", text);
            // Cleared after the config change, so the cached entry cannot outlive the old setting.
            Caches.Clear("__SKIN_STYLES");
            return ActionResult.SuccessNoData();
        }

        private static qv<string, string, string, string> ReadSkin(string dir)
        {
            string styleFile = dir.TrimEnd(Conv.ToCharArray("\\")) + "\\style.css";
            qv<string, string, string, string> result = Strings.Match(File.ReadAllText(styleFile), "\\/\\*\\*([\\s\\S]+?)\\*\\/", "im", false);
            if (result != null)
            {
                // GetDirectoryName of dir\style.css is dir without its trailing backslash, so
                // callers can take the folder name from it.
                result.arr_url = Path.GetDirectoryName(styleFile);
            }
            return result;
        }
    }
}

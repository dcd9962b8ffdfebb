/*
 * Lists the skins found as folders under ~/skin, each with a display name and optional preview and
 * image URLs, ordered by the skinsOrder file. It also saves the chosen folder name as the current
 * space's UI setting.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Core;
namespace Lanrotec.Box.Services
{
    public class SkinService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult Skins()
        {
            var root = WebUtils.MapPath("~/skin");
            var url = WebUtils.ResolveUrl("~/skin/");
            var lines = System.IO.File.ReadAllLines(root + "/skinsOrder");
            // A line such as skin:1:blue,red maps key 1 to the lowercased names blue and red.
            var orders = lines.Where(a => a.StartsWith("skin:"))
            .Select(a => a.TrimStart("skin:").Split(':'))
            .ToDictionary(a => a[0], a => a[1].ToLower().Split(','));
            var query = from d in Directory.GetDirectories(root)
                        let dn = Path.GetFileName(d).ToLower()
                        let txt = d + "/skinName.txt"
                        let name = File.Exists(txt) ? File.ReadLines(txt).First() : dn
                        let prev = File.Exists(d + "/skin.jpg") ? url + dn + "/skin.jpg" : null
                        let src = File.Exists(d + "/skin.png") ? url + dn + "/skin.png" : null
                        select new { dir = dn, name, prev, src };
            var skins = query.ToArray();
            if (orders.Count > 0)
            {
                // A listed skin sorts by its key, a colon and its position, so red above gets 1:1;
                // an unlisted skin sorts by its folder name. Keys compare as strings.
                skins = skins.OrderBy(skin =>
                    orders.Where(o => o.Value.Contains(skin.dir)).Select(o => o.Key + ':' + o.Value.IndexOf(skin.dir))
                        .FirstOrDefault() ?? skin.dir).ToArray();
            }
            return ActionResult.Success(skins);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult Set()
        {
            var dir = RForm["dir"];
            if (string.IsNullOrEmpty(dir))
                return ActionResult.Faild();
            // The setting is saved under the current space id, so the choice applies to that
            // space.
            ConfigHelper.Set(SpaceCenter.CurrentSpaceId, ConfigType.UserUI, ConfigName.Skin, dir);
            return ActionResult.Success();
        }
    }
}

/*
 * Caches every Config row in a static sorted dictionary keyed "for/type/name", loading it from the
 * database on first read. Get reads only this cache and falls back to a caller value. Set changes
 * the cached entry first, then writes the same value to the Config table through a new data
 * context. The properties and helpers below are fixed-key wrappers for the organisation logo and
 * for each user's icon and sign.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core.Configuration {
    public class ConfigHelper {
    
        /// <summary>
        /// Loaded from the Config table on first use.
        /// </summary>
        static SortedDictionary<string, Config> _Configs = null;
        public static SortedDictionary<string, Config> Configs {
            get {
                if (_Configs == null) {
                    using (var db = new BoxDataEntities()) {
                        // A row with For "usr", Type "icon" and Name "u1" gets the key
                        // "usr/icon/u1". Two rows that build the same key make ToDictionary throw,
                        // so the cache fails to load.
                        _Configs = new SortedDictionary<string, Config>(db.Config.ToList().ToDictionary(c => String.Concat(c.For, '/', c.Type, '/', c.Name)));
                    }
                }
                return _Configs;
            } set {
                // Assigning null makes the next read reload the cache from the database.
                _Configs = value;
            }
        }
        public static string Get(string @for, string type, string name, string ifNull = null) {
            string key = String.Concat(@for, '/', type, '/', name);
            // ifNull is used only when the key is absent; a stored null Value comes back as null.
            return Configs.ContainsKey(key) ? Configs[key].Value : ifNull;
        }
        /// <summary>
        /// Updates the existing Config in place if the key exists, otherwise adds a new one under
        /// the same key, and saves it to the Config table.
        /// </summary>
        public static void Set(string @for, string type, string name, string value) {
            string key = String.Concat(@for, '/', type, '/', name);
            if (Configs.ContainsKey(key)) {
                // This changes the cached Config object only; it is not attached to the data
                // context opened below.
                Configs[key].Value = value;
            } else {
                Config item = new Config();
                item.For = @for;
                item.Type = type;
                item.Name = name;
                item.Value = value;
                Configs.Add(key, item);
            }
            // 同时保存到数据库
            using (var db = new BoxDataEntities()) {
                // The row is matched by its three fields rather than by the cached entity.
                var config = db.Config.FirstOrDefault(c => c.For == @for && c.Type == type && c.Name == name);
                if (config == null) {
                    db.Config.AddObject(new Config { For = @for, Type = type, Name = name, Value = value });
                } else {
                    config.Value = value;
                }
                db.SaveChanges();
            }
        }
        public static string OrgLogo {
            get { return Get("sys", "setting", "org-logo"); }
            set { Set("sys", "setting", "org-logo", value); }
        }
        /// <summary>
        /// 当前用户的头像（usr/icon/用户编号）
        /// </summary>
        public static string MyIcon {
            // Passing false makes an unset icon yield null rather than the default image path.
            get { return GetUserIcon(ServiceBase.CurrentUserId, false); }
            set { Set("usr", "icon", ServiceBase.CurrentUserId, value); }
        }
        public static string GetUserIcon(string userId, bool defaultOnempty = true) {
            return Get("usr", "icon", userId) ?? (defaultOnempty ? "~/Content/images/user-icon.png" : null);
        }
        public static string GetUserSign(string userId) {
            string sign= Get("usr", "sign", userId);
            // A sign that is only whitespace is treated as unset.
            if (string.IsNullOrWhiteSpace(sign))
                return null;
            return sign;
        }
        public static void SetUserSign(string userId, string sign) {
            Set("usr", "sign", userId,sign);
        }
    }
}

/*
 * Caches Config rows in a process-wide sorted dictionary keyed "for/type/name". Get fills the
 * cache lazily from the database, and Set writes to the database first and then updates the cache.
 * Both methods open a new request-scoped context through ServiceBase.Req, so Req must already be
 * set on the calling thread. Entries are never removed here, so rows changed in the table by other
 * means stay unseen until Configs is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core;
using Lanrotec.Core.Web;

namespace Lanrotec.BaseCenter.Core.Configuration
{
    public class ConfigHelper
    {
        /// <summary>
        /// Shared by every thread; the Configs getter creates it on first use.
        /// </summary>
        private static SortedDictionary<string, Config> configs;

        public static SortedDictionary<string, Config> Configs
        {
            get { return configs ?? (configs = new SortedDictionary<string, Config>()); }
            set { configs = value; }
        }

        /// <summary>
        /// A missing row is not cached, so each Get for an absent key queries the database again.
        /// Example: Get("", "t", "n", "true") with no such row returns "true".
        /// </summary>
        public static string Get(string @for, string type, string name, string ifNull = null)
        {
            var key = @for.ToStr() + "/" + type + "/" + name;
            if (!Configs.ContainsKey(key))
            {
                using (var db = ServiceBase.Req.SessionPerRequest.NewDBRequest)
                {
                    var config = db.Config.Where(c => c.For == @for && c.Type == type && c.Name == name).FirstOrDefault();
                    if (config != null)
                    {
                        // The key is checked again inside the lock so that two threads that both
                        // missed cannot Add the same key twice, which would throw.
                        lock (Configs)
                        {
                            if (!Configs.ContainsKey(key))
                                Configs.Add(key, config);
                        }
                    }
                }
            }
            if (Configs.ContainsKey(key))
                return Configs[key].Value;
            return ifNull;
        }

        public static void Set(string @for, string type, string name, string value)
        {
            using (var db = ServiceBase.Req.SessionPerRequest.NewDBRequest)
            {
                var config = db.Config.Where(c => c.For == @for && c.Type == type && c.Name == name).FirstOrDefault();
                if (config == null)
                {
                    config = new Config
                    {
                        CreateTime = DateTime.Now,
                        For = @for,
                        LastUpdateTime = DateTime.Now,
                        Name = name,
                        Type = type,
                        Value = value
                    };
                    db.Config.AddObject(config);
                }
                else
                {
                    config.Value = value;
                    config.LastUpdateTime = DateTime.Now;
                    // Marks the loaded entity as Modified so that SaveChanges sends the new value
                    // and time.
                    db.ObjectStateManager.ChangeObjectState(config, System.Data.Entity.EntityState.Modified);
                }
                db.SaveChanges();
                // The cache changes only after SaveChanges succeeds, so a failed save leaves the
                // old cached value. The indexer replaces an existing entry instead of throwing.
                lock (Configs)
                    Configs[@for.ToStr() + "/" + type + "/" + name] = config;
            }
        }
    }
}

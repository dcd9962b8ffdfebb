/*
 * Holds application-wide static state: the file IO helper, the mail sender, the database
 * connection settings and the plugin manager. Init builds these in order: the IO helper,
 * application init, the data path, the mail sender with credentials from appSettings, the
 * connection looked up by name in DAB.Connections, and then the plugin manager bound to the
 * plugins folder. DB and NewDB hand out contexts through DAB, so they depend on the connection
 * applied during Init. The current-user properties read through to AccountState.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

using Lanrotec.Core;
using Lanrotec.Core.IO;
using Lanrotec.Core.Plugin;

using Lanrotec.BaseCenter.Data;
using Log = Lanrotec.Core.Logger;

namespace Lanrotec.BaseCenter.Core
{
    public class MyContext
    {
        private static string filePath;
        public static Mail MailSender;
        private static string connectionString;
        public static IOHelper MyIOHelper;
        public static Dictionary<string, Type> ReaderTypes = new Dictionary<string, Type>();
        private static Language lang;

        public static PluginManage<ILanrotecBaseCenterPlugin> PluginManager;
        private static bool showMessageTip = false;

        /// <summary>
        /// Returns whatever context DAB.DB supplies for BaseDataEntities, while NewDB asks DAB for
        /// a separate one.
        /// </summary>
        public static BaseDataEntities DB { get {
            return DAB.DB<BaseDataEntities>();
        } }
        public static BaseDataEntities NewDB { get {
            return DAB.NewDB<BaseDataEntities>();
        } }
        /// <summary>
        /// Reapplies the stored connection string and turns on DAB's uninterruptible flag.
        /// </summary>
        private static void _ReloadDB()
        {
            DAB.DatabaseConnectionStr = connectionString;
            DAB.IsUninterruptible = true;
        }
        /// <summary>
        /// 当前登录用户的账号编号
        /// </summary>
        public static string CurrentUserId { get {
            return AccountState.CurrentUserId;
        } }
        /// <summary>
        /// 当前登录用户信息
        /// </summary>
        public static User CurrentUser { get {
            // Null when AccountState holds no user info for the current login.
            return AccountState.CurrentUserInfo == null ? null : AccountState.CurrentUserInfo.User;
        } }
        /// <summary>
        /// 链接到云端顶级单位编号
        /// </summary>
        public static string TopOrgId { get { return "org-garrovex"; } }
        public static Language Lang { get {
            return lang;
        } }
        public static void RegistAllPlugin()
        {
            PluginManager.RegistAllPlugins();
        }

        /// <summary>
        /// 设置数据库连接
        /// </summary>
        /// <param name="connectionStr"></param>
        public static void SetConnection(string connectionStr)
        {
            // Both DAB and the private copy are set, so a later _ReloadDB reapplies this same
            // string.
            DAB.DatabaseConnectionStr = connectionStr;
            connectionString = connectionStr;
        }
        private static void SqlFinder_Executed(string o)
        {
        }
        /// <summary>
        /// Builds the helper from filePath as it stands at the moment of the call.
        /// </summary>
        public static void InitIO()
        {
            MyIOHelper = new IOHelper(filePath);
        }
        /// <summary>
        /// conn is a key looked up in DAB.Connections, not a connection string itself.
        /// </summary>
        public static void Init(string conn = "{lanrotec-base}")
        {
            // MyIOHelper must exist before ApplicationInit and the GetFilePath calls below,
            // because every path comes from it.
            InitIO();
            Log.Info("=============== APP INIT ===============");

            MyIOHelper.ApplicationInit();

            // filePath is assigned after the helper is built, so it only affects a later InitIO
            // call.
            filePath = MyIOHelper.GetFilePath("data");

            // Replacing the dictionary drops any reader types registered before Init.
            ReaderTypes = new Dictionary<string, Type>();

            MyContext.MailSender = new Mail(MyIOHelper.GetFilePath("config/mail.xml", IOHelper.STYLE.Config));
            // A missing appSettings key yields null for that credential.
            MyContext.MailSender.Account = new MailAccount(ConfigurationManager.AppSettings["MailAccount"], ConfigurationManager.AppSettings["MailPassword"]);
            MyContext.SetConnection(DAB.Connections[conn]);
            MyContext._ReloadDB();

            MyContext.showMessageTip = false;

            // Plugins are only bound to their directory here; registering them is left to
            // RegistAllPlugin.
            MyContext.PluginManager = new PluginManage<ILanrotecBaseCenterPlugin>();
            // Adds a "name" setting that reads each plugin instance's PluginName.
            MyContext.PluginManager.AddConfigure("name", p => p.Instance.PluginName);
            MyContext.PluginManager.BindPluginDirectory(MyIOHelper.GetFilePath("plugins"));

        }
    }
}

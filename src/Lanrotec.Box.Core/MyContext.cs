/*
 * Holds the application's shared state as static members: the mail sender, attachment path
 * manager, IO helper, image handler, plugin manager, language strings and license manager. It also
 * passes through to MyData for database contexts and the current user. The static constructor
 * configures the license manager, and Init then runs start-up in a fixed order: plugin manager,
 * InitIO, connection string, InitDB, submit logging, plugin paths from the Plugin table, assembly
 * loading, InitLang, then InitPlugin on each plugin. GetServiceUrlPart and RegistAllPlugin rely on
 * that sequence having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Box.Data;
using Lanrotec.Core.Lic;
using Lanrotec.Core.Plugin;
using Lanrotec.Core;
using Lanrotec.Core.IO;
using Lanrotec.Box.Core.IO;
using System.Configuration;
using System.Web.Configuration;
using Lanrotec.Box.Core.Configuration;
using Log = Lanrotec.Core.Logger;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 本系统上下文
    /// </summary>
    public partial class MyContext
    {
        /// <summary>
        /// 用于预览的服务器地址
        /// </summary>
        static string _ExternalUrl = null;

        /// <summary>
        /// 邮件发送者
        /// </summary>
        public static Mail MailSender;

        /// <summary>
        /// 邮件发件人显示的名称
        /// </summary>
        public static string MsgSgr = ConfigurationManager.AppSettings["MailSenderName"];

        /// <summary>
        /// 附件路径管理
        /// </summary>
        public static Lanrotec.Box.Core.IO.PathManage PathManager;

        static Org _TopOrg;

        /// <summary>
        /// IO 工具
        /// </summary>
        public static IOHelper MyIOHelper;

        /// <summary>
        /// 图片截取器
        /// </summary>
        public static ImageCutterHandler ImageCutter;


        /// <summary>
        /// 预览处理器
        /// </summary>
        public static Dictionary<string, Type> ReaderTypes;


        static Language _Lang;


        /// <summary>
        /// 插件管理器
        /// </summary>
        public static PluginManage<ISoltaLixPlugin> PluginManager;


        static bool _RegisteAllPlugin = false;

        /// <summary>
        /// 授权管理
        /// </summary>
        public readonly static Manage LicManager;
        /// <summary>
        /// CheckEnd runs the license check only when this is true; as a static bool it starts out
        /// false.
        /// </summary>
        static bool _CheckLic;

        static string _ConnectionString;


        static MyContext()
        {
            _TopOrg = null;

            ReaderTypes = new Dictionary<string, Type>();

            _RegisteAllPlugin = false;

            //授权码
            int base1 = typeof(MyContext).GetType().AssemblyQualifiedName.GetHashCode();


            // As a worked example, if base1 were -12345678, s would be "-12345678VerIfy_RP", its
            // upper-case form "-12345678VERIFY_RP", and the six characters from index 2 would give
            // numcode "234567".
            string s = string.Concat(base1.ToString(), "VerIfy_RP");
            string numcode = s.ToUpper().Substring(2, 6);

            LicManager = new Manage(numcode);
            //授权信息存放的文件
            LicManager.LicFile = "Lic.lic";
            //返回值
            LicManager.CheckReturn = "LicEnd";
            //读取指定的报文
            string trialContent = "当前使用的是试用版程序，有效期3天，到期不再提供表单查看与下载";

            // A non-empty Web.ini replaces the default trial text with its whole content; a
            // missing or empty file keeps the default.
            string file = WebUtils.MapPath("Web.ini");
            if(System.IO.File.Exists(file))
            {
                string txt = System.IO.File.ReadAllText(file);

                if(!string.IsNullOrEmpty(txt))
                {
                    trialContent = txt;
                }
            }

            LicManager.TrialContent = trialContent;

            //相关应用(本web,另外的NC桥接程序的代码文件路径，根据哪个进行授权)
            LicManager.RelativeApp = "SoltaLix.config";
            LicManager.Product = "_";
            LicManager.Version = "2017-12-11";

            var lic = new LicServiceBase();
        }
        #region DB数据库

        public static BoxDataEntities DB
        {
            get
            {
                return MyData.DB;
            }

        }

        public static BoxDataEntities NewDB0
        {
            get
            {
                return MyData.NewDB0;
            }

        }

        public static BoxDataEntities NewDB
        {
            get
            {
                return MyData.NewDB;
            }

        }

        /// <summary>
        /// 清空查询事务
        /// </summary>
        private static void ClearTranceQueryResult()
        {
            MyData.ClearTranceQueryResult();
        }

        #endregion

        #region 全局变量

        /// <summary>
        /// 当前登录的用户id
        /// </summary>
        public static string CurrentUserId
        {
            get
            {
                return MyData.CurrentUserId;

            }
        }


        /// <summary>
        /// 当前登录的用户
        /// </summary>

        public static User CurrentUser
        {

            get
            {


                return MyData.CurrentUser;
            }
        }



        /// <summary>
        /// 顶级部门
        /// </summary>
        public static Org TopOrg
        {
            get
            {

                return _TopOrg;

            }
        }




        /// <summary>
        /// 获取应用程序当前的上下文语言环境
        /// </summary>
        public static Language Lang
        {
            get
            {

                return _Lang;
            }


        }


        /// <summary>
        /// 使用微软的Office在线浏览器
        /// </summary>
        public static bool UseMicrosoftOffice
        {
            get
            {
                // A missing or empty setting reads as false. Any other value goes through
                // bool.Parse, which throws FormatException for anything other than true or false
                // (in any letter case, ignoring surrounding spaces). The setter stores "True" or
                // "False", which reads back correctly.
                var v = ConfigHelper.Get(ConfigFor.SoltaLix, ConfigType.SysSetting, "UseMicrosoftOffice");

                if (string.IsNullOrEmpty(v))
                    return false;

                return bool.Parse(v);
            }

            set
            {
                ConfigHelper.Set(ConfigFor.SoltaLix, ConfigType.SysSetting, "UseMicrosoftOffice", value.ToString());
            }
        }

        /// <summary>
        /// 预览用的站点服务器地址,纯域名，不含其他
        /// </summary>
        public static string ExternalUrl
        {
            get
            {
                // The value is read from config once and cached; an empty setting falls back to
                // WebUtils.HostUrl. Later config edits are not seen unless the setter runs, and
                // setting null clears the cache so the next read loads it again.
                if (_ExternalUrl == null)
                {
                    var v = ConfigHelper.Get(ConfigFor.SoltaLix, ConfigType.SysSetting, "ExternalUrl");

                    if (string.IsNullOrEmpty(v))
                    {
                        _ExternalUrl = WebUtils.HostUrl;
                    }
                    else
                    {
                        _ExternalUrl = v;
                    }
                }



                return _ExternalUrl;
            }
            set
            {
                _ExternalUrl = value;
                ConfigHelper.Set(ConfigFor.SoltaLix, ConfigType.SysSetting, "ExternalUrl", value);
            }
        }
        #endregion




        #region 插电载入
        /// <summary>
        /// 注册所有的插件  
        /// </summary>
        public static void RegistAllPlugin()
        {
            //软件授权检查
            MyContext.CheckEnd();
            ///插件初始化

            var db = MyContext.NewDB;

            // Repeats Init's plugin steps after the license check: each Plugin row's Path is
            // added, the assemblies are loaded, and then InitPlugin runs on each plugin.
            // PluginManager and MailSender must already exist, so Init has to run first.
            var t = from x in db.Plugin select x;

            foreach (var p in t)
            {
                PluginManager.Add(p.Path);
            }

            PluginManager.LoadAssemblys();

            foreach (var p in PluginManager.Plugins)
            {
                p.InitPlugin();
            }

            // Copies the sender name read from the MailSenderName app setting when the type starts
            // up.
            MyContext.MailSender.SenderName = MyContext.MsgSgr;


             _RegisteAllPlugin = true;
        }
        #endregion
        #region 初始化上下文
        /// <summary>
        /// 设置DB数据库EF上下文的链接
        /// </summary>
        /// <param name="connectionStr">连接字符串</param>
        public static void SetConnection(string connectionStr)
        {
            MyData.SetConnection(connectionStr);

        }

        private static void RegistSetconnection(string connectionStr)
        {
            // The file extension of the argument picks the source. A value with no extension, such
            // as the default "{lanrotec-box}", is passed through unchanged.
            switch (System.IO.Path.GetExtension(connectionStr))
            {
                case ".ini":
                    //发布到linux中用这个设置
                    INIHelper ini = new INIHelper(WebUtils.MapPath(connectionStr));
                    string data = ini.IniReadValue("web", "BoxData");

                    SetConnection(data);

                    Log.Add("注册DB上下文的数据库连接字符串到" + WebUtils.MapPath(connectionStr) + "\\web\\BoxData");

                    break;
                case ".config"://只要是用.config结尾的都是用config进行设置
                    // Any name ending in ".config" reads the same BoxData entry. If that entry is
                    // absent, the indexer returns null and reading ConnectionString throws
                    // NullReferenceException.
                    SetConnection(System.Configuration.ConfigurationManager.ConnectionStrings["BoxData"].ConnectionString);

                    break;
                default:
                    SetConnection(connectionStr);
                    break;
            }

        }



        #region IO路径
        /// <summary>
        /// 初始化IO操作上下文
        /// </summary>
        public static void InitIO()
        {

            //IO 路径初始化
            var rootUrl = WebConfigurationManager.AppSettings["AttachemnetDir"];

            // Order matters here. MyIOHelper is needed by PathManage and for the mail config path,
            // and ImageCutterHandler is created last because its static constructor reads
            // PathManager. Without an AttachemnetDir setting, the root is "~/upload/".
            MyContext.MyIOHelper = new IOHelper();
            MyContext.PathManager = new Lanrotec.Box.Core.IO.PathManage(MyContext.MyIOHelper, rootUrl ?? "~/upload/");
            //邮件发送：服务器或投递目录取自配置文件
            MyContext.MailSender = new Mail(MyContext.MyIOHelper.GetFilePath("config/mail.xml"));




            MyContext.ImageCutter = new ImageCutterHandler();
        }
        #endregion

        #region 语言
        /// <summary>
        /// 读取语言资源 ~/App_Data/lang/{语言}.txt，每行 名称=文字；语言取配置 Lang，默认 zh-cn
        /// </summary>
        public static void InitLang()
        {
            var lang = new Language { Name = ConfigurationManager.AppSettings["Lang"] ?? "zh-cn" };
            var file = WebUtils.MapPath("~/App_Data/lang/" + lang.Name + ".txt");
            if (System.IO.File.Exists(file))
            {
                // Each line containing "=" is split at its first "=" and both sides are trimmed,
                // so "a = b=c" gives key "a" and value "b=c". A later duplicate key overwrites the
                // earlier one. If the file is missing, a language with the configured name and no
                // strings is still installed.
                foreach (var line in System.IO.File.ReadAllLines(file).Where(l => l.Contains("=")))
                {
                    lang.Strings[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            _Lang = lang;
        }
        #endregion

        #region DB数据库

        /// <summary>
        /// 建缺少的表与列（Box 与 BaseCenter 两个模型），新库再导入初始数据 ~/App_Data/Seed.sql
        /// </summary>
        public static void InitDB()
        {
            // The BaseCenter context is opened only to produce its creation script for
            // InitDatabase, and it is disposed right after.
            using (var b = new Lanrotec.BaseCenter.Data.BaseDataEntities())
            {
                BoxDataEntities.InitDatabase(WebUtils.MapPath("~/App_Data/Seed.sql"), b.CreateDatabaseScript());
            }
        }

        #endregion
        /// <summary>
        /// 初始化业务辅助工具类，一般情况下在Global中调用就行了
        /// </summary>
        /// <param name="conn">指定的DB的链接字符串，如果不是就指定当前项目配置文件的相对地址，比如FlyBox.ini,${name}被替换成PathManager里的资源二级参数值提供参数值</param>
        public static void Init(string conn = "{lanrotec-box}")
        {

            PluginManager = new PluginManage<ISoltaLixPlugin>();


            //IO 路径初始化
            InitIO();



            Log.Add("初始化业务辅助工具类 MyContext.Init()");

            /////DB数据库链接初始化
            if (conn == null)
            {
                // The default argument covers only an omitted conn; an explicit null is replaced
                // here with the same value.
                conn = "{lanrotec-box}";
            }

            RegistSetconnection(conn);

            // InitDB runs before the Plugin query below, which needs the database tables in place.
            InitDB();

            // 标了 SubmitLog 的服务方法调用成功后记一条日志
            Lanrotec.Core.Ajax.BaseHandler.OnSubmitLog = (method, description) =>
                LogServiceBase.AddLog(method.DeclaringType.Name, method.Name, "SubmitLog", ServiceBase.CurrentUserId, description);

            ///插件初始化

            var db = MyContext.NewDB;

            var t = from x in db.Plugin
                    select x;

            foreach (var p in t)
            {
                PluginManager.Add(p.Path);
            }

            //找到dll

            PluginManager.LoadAssemblys();

            //设置指定的语言资源，现在只提供了中文和英文
            MyContext.InitLang();

            // InitLang has already run, so plugins can read Lang during InitPlugin. Unlike
            // RegistAllPlugin, this path neither calls CheckEnd nor sets MailSender.SenderName.
            foreach (var p in PluginManager.Plugins)
            {
                p.InitPlugin();
            }

            _RegisteAllPlugin = true;


        }



        /// <summary>
        /// 验证软件授权
        /// </summary>
        public static void Check()
        {
        }

        /// <summary>
        /// 检验并终止授权
        /// </summary>
        public static void CheckEnd()
        {
            if (_CheckLic)
            {
                Check();
                // When the check is enabled and LicManager.Check returns false, the current
                // response is ended.
                if (LicManager.Check() == false)
                {
                    WebUtils.Response.End();
                }
            }

        }
        #endregion


        #region 共用函数
        /// <summary>
        /// 获取链接的url参数部分，常用于生成缩略图时用
        /// </summary>
        /// <returns></returns>
        public static string GetServiceUrlPart()
        {
            // Joins Lang.ToString() with "&attlibid=" and the current attachment library id,
            // giving for example X&attlibid=5 where X is the language text. InitLang and InitIO
            // must have run first, otherwise Lang or PathManager is null and this throws.
            return MyContext.Lang.ToString() + "&" + "attlibid" + "=" + MyContext.PathManager.GetCurrentAttLibId();
        }

        /// <summary>
        /// 获取选择的组织以及相关的组织id，比如参数里的includeParent(上级)都true则返回三者的id集合，无论true false总会带自己本部门id
        /// </summary>
        /// <param name="includeParent">包含上部门</param>
        /// <param name="includeChild">包含下级部门</param>
        /// <param name="includeSelf">允许自己id 默认包含</param>
        /// <returns>相关的id集合</returns>
        public static List<string> GetOrgIds(bool includeParent, bool includeChild, bool includeSelf)
        {
            // A null CurrentUser throws here.
            var orgId = MyContext.CurrentUser.OrgId;
            using (var db = MyContext.NewDB)
            {
                // The Id and ParentId of every org are loaded once, so both walks below run in
                // memory without further queries.
                var orgs = db.Org.Select(o => new { o.Id, o.ParentId }).ToList();
                var ids = new List<string>();
                if (includeSelf) ids.Add(orgId);
                // Walks upward from the user's org, adding each ParentId. It stops at a null
                // ParentId, or after adding a ParentId that matches no loaded org.
                for (var p = orgs.FirstOrDefault(o => o.Id == orgId); includeParent && p != null && p.ParentId != null; p = orgs.FirstOrDefault(o => o.Id == p.ParentId))
                    ids.Add(p.ParentId);
                // Breadth-first downward walk: each pass picks orgs whose parent is in the
                // previous level and that are not yet in ids, and the for-increment then adds
                // them. The seed level itself is not added, and the walk stops on an empty level.
                // With P above A, A above B and B above C, calling for A with (true, true, false)
                // gives [P, B, C].
                for (var level = new List<string> { orgId }; includeChild && level.Count > 0; ids.AddRange(level))
                    level = orgs.Where(o => level.Contains(o.ParentId) && !ids.Contains(o.Id)).Select(o => o.Id).ToList();
                return ids.Distinct().ToList();
            }
        }

        #endregion
    }
}

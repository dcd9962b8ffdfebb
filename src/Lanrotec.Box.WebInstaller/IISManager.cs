using Microsoft.Web.Administration;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DirectoryEntry = IIS.MetabaseEntry;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MessageBox = Lanrotec.Box.WebInstaller.Prompt;


namespace Lanrotec.Box.WebInstaller
{
    class IISManager
    {
        /// <summary>
        /// Metabase root of all web sites on the local server; every site lookup below enumerates
        /// the children of this entry.
        /// </summary>
        private static string entPath = string.Format("IIS://{0}/W3SVC", "localhost");
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectoryEntry GetDirectoryEntry(string entPath)
        {
            return new DirectoryEntry(entPath);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWebSiteNum(string siteName)
        {
            // siteName must equal one of a site's bindings or its whole description.
            // Bindings are tested before the description, and the first matching site wins.
            Regex r = new Regex("^" + Regex.Escape(siteName) + "$");
            DirectoryEntry de = new DirectoryEntry(entPath);
            string result = null;
            foreach (DirectoryEntry site in de.Children)
            {
                if (site.SchemaClassName != "IIsWebServer") continue;
                if (site.Properties["ServerBindings"].Contains(siteName))
                {
                    result = site.Name;
                    break;
                }
                else if (site.Properties["ServerComment"].Value != null && r.Match(site.Properties["ServerComment"].Value.ToString()).Success)
                {
                    result = site.Name;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Resolves the name to an ID first, so a binding string works as well as a description; an
        /// unknown name throws instead of returning silently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteWebSiteByName(string siteName)
        {
            string siteNum = GetWebSiteNum(siteName);
            if (!string.IsNullOrEmpty(siteNum))
            {
                string webSitePath = string.Format("IIS://{0}/W3SVC/{1}", "localhost", siteNum);
                DirectoryEntry de = new DirectoryEntry(webSitePath);
                string entryparentPath = string.Format("IIS://{0}/W3SVC", "localhost");
                DirectoryEntry entryParent = new DirectoryEntry(entryparentPath);
                // The site is removed through its parent's child collection, and the removal takes
                // effect only once the parent is committed.
                entryParent.Children.Remove(de);
                entryParent.CommitChanges();
            }
            else
            {
                throw new Exception("站点名称错误，不存在此站点" + siteName);
            }
        }

        /// <summary>
        /// Returns the existing pool entry when one with the same name already has the requested
        /// pipeline mode and runtime, a newly created entry otherwise, or null when the user
        /// declines a rename.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectoryEntry CreateNewAppPool(AppPool pool, bool allowUseOtherName)
        {
            DirectoryEntry ent = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
            DirectoryEntry appPool = null;
            using (ServerManager appPools = new ServerManager())
            {
                foreach (DirectoryEntry myEnt in ent.Children)
                {
                    if (myEnt.Name == pool.Name)
                    {
                        // An existing pool is reused as is only when it runs in the requested
                        // pipeline mode (pool.Mode) and on the requested runtime version.
                        if (appPools.ApplicationPools[myEnt.Name].ManagedPipelineMode == pool.Mode
                            && appPools.ApplicationPools[myEnt.Name].ManagedRuntimeVersion == pool.FrameworkVersion)
                        {
                            return myEnt;
                        }
                        if (allowUseOtherName)
                        {
                            // Appends an underscore and the first four GUID characters, for
                            // example "MyPool" becomes "MyPool_3f2a"; the loop stops, so the
                            // renamed pool is created below.
                            pool.Name = pool.Name + "_" + Guid.NewGuid().ToString().Substring(0, 4);
                            break;
                        }
                        if (MessageBox.Show($"已经存在相同名称的应用程序池{myEnt.Name}，且与当前要安装的站点需求不一致，\r\n\r\n是否更换名称创建", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            // On Yes the new pool is created below under a changed name, as for allowUseOtherName.
                            pool.Name = pool.Name + "_" + Guid.NewGuid().ToString().Substring(0, 4);
                            break;
                        }
                        // The user answered No, so no pool is created or reused.
                        return null;
                    }
                }
            }
            // The pool is added through the metabase and committed before ServerManager is asked
            // for it by name in the next block.
            appPool = ent.Children.Add(pool.Name, "IIsApplicationPool");
            appPool.CommitChanges();
            using (ServerManager appPools = new ServerManager())
            {
                appPools.ApplicationPools[pool.Name].ManagedPipelineMode = pool.Mode;
                appPools.ApplicationPools[pool.Name].ManagedRuntimeVersion = pool.FrameworkVersion;
                // Every pool created here also has 32-bit applications enabled on 64-bit Windows.
                appPools.ApplicationPools[pool.Name].Enable32BitAppOnWin64 = true;
                appPools.CommitChanges();
            }
            return appPool;
        }
        /// <summary>
        /// frameworkVersion is the full folder name used only on pre-Vista systems;
        /// frameworkVersionShort is the fragment matched against restriction list paths on Vista
        /// and later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenISAPI(string frameworkVersionShort, string frameworkVersion)
        {
            string frameWork;
            // Major version 6 or above selects the applicationHost.config route; older systems
            // enable aspnet_isapi.dll with the iisext.vbs script.
            bool isVistaOrLater = System.Environment.OSVersion.Version.Major >= 6;
            if (!isVistaOrLater)
            {
                frameWork = string.Format(@"{0}\Microsoft.NET\Framework\{1}\aspnet_isapi.dll", Environment.GetEnvironmentVariable("windir"), frameworkVersion);
                Utils.ExecuteCmd(@"cscript %windir%\system32\iisext.vbs /EnFile " + frameWork);
                return;
            }
            ServerManager servers = new ServerManager();
            Configuration config = servers.GetApplicationHostConfiguration();
            ConfigurationSection webExtSection = config.GetSection("system.webServer/security/isapiCgiRestriction");
            foreach (ConfigurationElement entry in webExtSection.GetCollection())
            {
                try
                {
                    object path = entry.Attributes["path"].Value;
                    if (path == null)
                        continue;
                    string lowerPath = path.ToString().ToLower();
                    // Only the path is lowercased, so frameworkVersionShort must be given in
                    // lowercase to match, for example "v4.0". A path under \Framework64\ does not
                    // contain "\framework\" and stays as it is. An entry that throws is skipped by
                    // the empty catch, and the loop goes on.
                    if (lowerPath.Contains(@"\framework\") && lowerPath.Contains(frameworkVersionShort))
                    {
                        entry.Attributes["allowed"].Value = true;
                    }
                }
                catch { }
            }
            servers.CommitChanges();
        }

        /// <summary>
        /// Builds the single Dism command that lists every IIS feature this installer enables or
        /// disables.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string getInstallIISCmd()
        {
            string webIISInstallCmd = @"Dism /Online /Enable-Feature /FeatureName:IIS-WebServerRole /FeatureName:IIS-WebServer /FeatureName:IIS-CommonHttpFeatures /FeatureName:IIS-StaticContent /FeatureName:IIS-DefaultDocument 
                        /FeatureName:IIS-DirectoryBrowsing /FeatureName:IIS-Security /FeatureName:IIS-RequestFiltering /FeatureName:IIS-HttpLogging /FeatureName:IIS-ApplicationDevelopment 
                        /FeatureName:IIS-NetFxExtensibility /FeatureName:IIS-NetFxExtensibility45 /FeatureName:IIS-ISAPIExtensions /FeatureName:IIS-ISAPIFilter 
                        /FeatureName:IIS-ASPNET /FeatureName:IIS-ASPNET45 /FeatureName:IIS-ManagementConsole /FeatureName:IIS-IIS6ManagementCompatibility /FeatureName:IIS-Metabase";
            // Removing the line breaks joins the verbatim string into one command line, and the
            // indentation left in place keeps the /FeatureName switches apart.
            webIISInstallCmd = webIISInstallCmd.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
            return webIISInstallCmd;
        }

        /// <summary>
        /// Enables the IIS features first and then registers ASP.NET, because aspnet_regiis needs
        /// IIS to be present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InstallIIS(string frameworkVersion)
        {
            string webIISInstallCmd = getInstallIISCmd();
            webIISInstallCmd = webIISInstallCmd.Replace("{0}", "");
            Utils.ExecuteCmd(webIISInstallCmd);
            RegIISForAspnet(frameworkVersion);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnInstallIIS()
        {
            string webIISInstallCmd = getInstallIISCmd();
            // Uninstalling runs the same feature list with /Disable-Feature.
            webIISInstallCmd = webIISInstallCmd.Replace("/Enable-Feature", "/Disable-Feature");
            Utils.ExecuteCmd(webIISInstallCmd);
        }
        /// <summary>
        /// For example, frameworkVersion "v4.0.30319" on a 64-bit system with args "-ir" gives
        /// "%windir%\Microsoft.NET\Framework64\v4.0.30319\aspnet_regiis.exe -ir". With empty args
        /// the result ends in a space, which callers trim off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetRegIISForAspnetCmd(string frameworkVersion, string args)
        {
            return Path.Combine(
                           Environment.GetEnvironmentVariable("windir"),
                           string.Format(@"Microsoft.NET\Framework{1}\{0}\aspnet_regiis.exe {2}", frameworkVersion, (CheckOSBitness.Is64BitOperatingSystem() ? 64 + "" : ""), args));
        }

        /// <summary>
        /// Chains two aspnet_regiis runs from the v2.0.50727 folder with &amp;&amp;: first -ir,
        /// then -norestart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetRegIISForAspnetCmd20()
        {
            string windir = Environment.GetEnvironmentVariable("windir");
            string fw = CheckOSBitness.Is64BitOperatingSystem() ? "Framework64" : "Framework";
            return string.Format(@"{0} -ir && {1} -norestart ", Path.Combine(windir, @"Microsoft.NET\" + fw + @"\v2.0.50727\aspnet_regiis.exe"), Path.Combine(windir, @"Microsoft.NET\" + fw + @"\v2.0.50727\aspnet_regiis.exe"));
        }

        /// <summary>
        /// Registers ASP.NET 2.0 first, then the requested version, and the final command restarts
        /// IIS with iisreset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegIISForAspnet(string frameworkVersion)
        {
            Utils.ExecuteCmd(GetRegIISForAspnetCmd20());
            Utils.ExecuteCmd(GetRegIISForAspnetCmd(frameworkVersion, @"-ir && iisreset"));
        }

        /// <summary>
        /// Points the site or virtual directory at the pool by name through AppPoolId and commits
        /// at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AssignAppPool(DirectoryEntry site, DirectoryEntry pool)
        {
            site.Properties["AppPoolId"].Value = pool.Name;
            site.CommitChanges();
        }

        /// <summary>
        /// Returns the new site's ROOT virtual directory entry, or null when the user refuses to
        /// delete a site with the same name or the site holding the binding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectoryEntry CreateNewWebSite(WebSiteInfo siteInfo)
        {
            // The lookup matches the site description exactly; the deletion below resolves the
            // site again by name through GetWebSiteNum.
            DirectoryEntry tempDir = GetSiteByName(siteInfo.SiteName);
            //获取源虚拟目录
            if (tempDir != null)
            {
                if (MessageBox.Show(string.Format("虚拟目录名称已经存在：{0}，是否要删除原来的虚拟目录", siteInfo.SiteName), "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DeleteWebSiteByName(siteInfo.SiteName);// IIS://Localhost/W3SVC/ siteName
                }
                else
                {
                    return null;
                }
            }
            // A port counts as taken only when one of a site's ServerBindings equals BindString
            // exactly.
            DirectoryEntry ensure = GetSiteByBinding(siteInfo.BindString);
            if (ensure != null)
            {
                // The message shows the optional domain with the port and the description of the
                // site that already holds the binding.
                string msgTemp = string.Format("输入的端口号【{0}{1}】已经被占用; 【{2}】\r\n\r\n要停止并删除该站点吗", string.IsNullOrEmpty(siteInfo.BindDomain) ? "" : siteInfo.BindDomain + ":", siteInfo.PortNum, ensure.Properties["ServerComment"].Value);
                if (MessageBox.Show(msgTemp, "提示", MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return null;
                }
                // The conflicting site is stopped before its whole subtree is deleted, so the
                // binding is free when the new site is added.
                ensure.Invoke("Stop", new object[] { });
                ensure.DeleteTree();
            }
            DirectoryEntry siteRoot = GetDirectoryEntry(entPath);
            // The new site takes the lowest unused numeric ID, and the entry is committed before
            // its bindings and description are set.
            string siteID = GetNewWebSiteID();
            DirectoryEntry site = siteRoot.Children.Add(siteID, "IIsWebServer");
            site.CommitChanges();
            site.Properties["ServerBindings"].Value = siteInfo.BindString; //站点端口和绑定信息
            site.Properties["ServerComment"].Value = siteInfo.SiteName;
            site.CommitChanges();
            //必须的3个参数：网站描述；端口；网站路径

            //1.创建虚拟目录
            DirectoryEntry desDir = site.Children.Add("ROOT", "IIsWebVirtualDir");
            desDir.CommitChanges();
            desDir.Properties["Path"].Value = siteInfo.WebPath;
            // AppCreate makes ROOT an application; the access flags that follow allow script,
            // execute and read but not write.
            desDir.Invoke("AppCreate", new object[] { true });
            desDir.Properties["AccessScript"][0] = true;
            desDir.Properties["AccessExecute"][0] = true;
            desDir.Properties["AccessRead"][0] = true;
            desDir.Properties["AccessWrite"][0] = false;
            desDir.Properties["DefaultDoc"][0] = siteInfo.DefaultDoc;
            desDir.Properties["AppFriendlyName"][0] = siteInfo.SiteName;
            // AuthFlags 1 leaves anonymous access as the only authentication method.
            desDir.Properties["AuthFlags"][0] = 1;
            desDir.CommitChanges();
            siteRoot.Close();

            Process process = new Process();
            // Trimming the empty-argument command leaves just the aspnet_regiis.exe path for use
            // as the process file name.
            string winIISPath = GetRegIISForAspnetCmd(siteInfo.FrameworkVersion, "").Trim();
            ProcessStartInfo processInfo = new ProcessStartInfo(winIISPath);
            string processArgs = desDir.Path.ToUpper();
            int startIndex = processArgs.IndexOf("/W3SVC/") + 1;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.UseShellExecute = false;
            processArgs = processArgs.Remove(0, startIndex);

            processInfo.Arguments = "-s " + processArgs;
            processInfo.CreateNoWindow = true;
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardError = true;
            process.StartInfo = processInfo;
            process.Start();
            // 输出和错误都要在等待结束前读走，否则管道写满后子进程阻塞，安装程序挂起
            process.BeginOutputReadLine();
            string strError = process.StandardError.ReadToEnd();
            process.WaitForExit();
            // Any text on standard error counts as failure, even when the process exit code is not
            // checked, and is thrown as the exception message.
            if (strError != string.Empty)
            {
                throw new Exception(strError);
            }

            return desDir;
        }
        /// <summary>
        /// Nothing is checked first, so the Start invocation itself reports an unknown ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartWebSite(string siteNum)
        {
            string webSitePath = string.Format("IIS://{0}/W3SVC/{1}", "localhost", siteNum);
            DirectoryEntry deSite = new DirectoryEntry(webSitePath);
            // siteNum is put into the metabase path, so it must be the numeric site ID (for
            // example "3"), not the ServerComment.
            deSite.Invoke("Start", null);
        }
        /// <summary>
        /// A missing MajorVersion or MinorVersion value converts to an empty string, so the result
        /// can be as short as "7." or ".".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIISVersion()
        {
            RegistryKey key = null;
            key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
            if (key == null)
            {
                return string.Empty;
            }
            // For example, this returns "7.5". It returns an empty string when the InetStp key
            // (written by the IIS setup) is absent.
            return Convert.ToString(key.GetValue("MajorVersion")) + "." + Convert.ToString(key.GetValue("MinorVersion"));
        }
        /// <summary>
        /// Returns the first site of class IIsWebServer whose ServerBindings holds bindStr exactly
        /// as given, or null when none does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectoryEntry GetSiteByBinding(string bindStr)
        {
            DirectoryEntry entry = GetDirectoryEntry(entPath);
            foreach (DirectoryEntry child in entry.Children)
            {
                if (child.SchemaClassName != "IIsWebServer")
                    continue;

                if (child.Properties["ServerBindings"].Contains(bindStr))
                {
                    return child;
                }
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsExistSitePort(WebSiteInfo info)
        {
            bool result = false;
            DirectoryEntry root = GetDirectoryEntry(entPath);
            foreach (DirectoryEntry site in root.Children)
            {
                if (site.SchemaClassName != "IIsWebServer")
                    continue;
                // Only the port field is compared, and IP and host name are ignored: a binding
                // ":8080:" splits into "", "8080" and "", so its second part is matched against
                // PortNum. A binding with no colon is skipped.
                if (site.Properties["ServerBindings"].Cast<object>().Any(b => b.ToString().Split(':').Length > 1 && b.ToString().Split(':')[1] == info.PortNum))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectoryEntry GetSiteByName(string sitename)
        {
            DirectoryEntry entry;
            using (entry = GetDirectoryEntry(entPath))
            {
                foreach (DirectoryEntry site in entry.Children)
                {
                    if (site.SchemaClassName != "IIsWebServer")
                        continue;
                    // The description is compared case-sensitively and in full; a site with no
                    // description converts to an empty string.
                    string serverName = Convert.ToString(site.Properties["ServerComment"].Value);
                    if (sitename == serverName)
                    {
                        entry.Close();
                        return site;
                    }
                }
                entry.Close();
            }
            return null;
        }
        /// <summary>
        /// Collects the numeric names of all IIsWebServer children; a name that is not a number
        /// makes Convert.ToInt32 throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNewWebSiteID()
        {
            ArrayList ids = new ArrayList();
            DirectoryEntry ent = GetDirectoryEntry(entPath);
            foreach (DirectoryEntry child in ent.Children)
            {
                if (child.SchemaClassName == "IIsWebServer")
                {
                    string temp = child.Name.ToString();
                    ids.Add(Convert.ToInt32(temp));
                }
            }
            ids.Sort();
            int siteNo = 1;
            // Walks the sorted IDs while they run 1, 2, 3 without a gap. IDs 1, 2 and 4 give "3",
            // and with no sites at all the result is "1".
            foreach (int i in ids)
            {
                if (siteNo == i)
                    ++siteNo;
                else
                    break;
            }
            return siteNo.ToString();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lanrotec.Box.WebInstaller;
using Microsoft.Web.Administration;
using Xunit;
using DirectoryEntry = IIS.MetabaseEntry;

namespace Lanrotec.Tests.Installer
{
    /// <summary>
    /// One instance per test: each gets its own metabase file, its own prompt log and the default
    /// answer Yes.
    /// </summary>
    public class IISManagerTests : IDisposable
    {
        readonly List<string> asked = new List<string>();
        DialogResult answer = DialogResult.Yes;

        public IISManagerTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // A new file name per instance, deleted in Dispose, so sites and pools made by one
            // test never show up in another.
            Environment.SetEnvironmentVariable("IIS_METABASE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            // windir and ComSpec point into the test output folder, so commands started through
            // them run IIS.exe from there and paths under %windir% resolve there.
            Environment.SetEnvironmentVariable("windir", Path.Combine(bin, "windir"));
            Environment.SetEnvironmentVariable("ComSpec", Path.Combine(bin, "IIS.exe"));
            // Every question is logged in asked and answered with the current answer. Tests set
            // answer before the call whose prompt it should settle.
            Prompt.Answer = text => { asked.Add(text); return answer; };
        }

        public void Dispose()
        {
            // Clears the hook so later tests in the same process don't write into this instance's
            // list.
            Prompt.Answer = null;
            File.Delete(Environment.GetEnvironmentVariable("IIS_METABASE"));
        }

        static WebSiteInfo Site(string name, string port = "8080") =>
            new WebSiteInfo { SiteName = name, PortNum = port, WebPath = "/srv/" + name, DefaultDoc = "Default.aspx", FrameworkVersion = "v4.0.30319" };

        static AppPool Pool(string version = "v4.0") => new AppPool { Name = "Box", FrameworkVersion = version, Mode = ManagedPipelineMode.Classic };

        static object Prop(string path, string name) => new DirectoryEntry("IIS://localhost/W3SVC/" + path).Properties[name].Value;

        [Fact]
        public void InstallRunsEveryStepThenReportsTheDatabaseConnectionFailure()
        {
            // Port 1 gives a connection that can never open. The password holds ';' to check that
            // it survives the connection string as one value.
            SqlConnection noServer = SqlHelper.Default.GetMasterDatabaseConnection("localhost", "sa", "p;w", 1);
            Assert.Equal("p;w", new SqlConnectionStringBuilder(noServer.ConnectionString).Password);
            // An empty site name stops Install at its first check: one prompt, and no app pool is
            // created.
            Assert.False(MainForm.Install(Site(""), Pool(), noServer, "box", "box.mdf", "box.ldf"));
            Assert.Equal("请输入站点名称", asked.Single());
            Assert.Empty(new DirectoryEntry("IIS://localhost/W3SVC/AppPools").Children.Cast<object>());

            Assert.False(MainForm.Install(Site("Box"), Pool(), noServer, "box", "box.mdf", "box.ldf"));
            // The final prompt begins with the SQL error's first message, so every IIS step ran
            // before the database step failed.
            Assert.StartsWith(Assert.Throws<SqlException>(() => noServer.Open()).Errors[0].Message, asked.Last());
            Assert.Contains("IIS-ASPNET45", (object[])Prop("", "Features"));
            // ScriptMaps uses the Framework64 path, while the ISAPI restriction checked below
            // allows the 32-bit Framework path.
            Assert.Equal(new object[] { "Box", "/srv/Box", @".aspx,%windir%\Microsoft.NET\Framework64\v4.0.30319\aspnet_isapi.dll", "2" },
                new[] { Prop("1/ROOT", "AppPoolId"), Prop("1/ROOT", "Path"), Prop("1/ROOT", "ScriptMaps"), Prop("1", "ServerState") });
            using (ServerManager servers = new ServerManager())
            {
                Assert.Equal("v4.0", servers.ApplicationPools["Box"].ManagedRuntimeVersion);
                var isapi = servers.GetApplicationHostConfiguration().GetSection("system.webServer/security/isapiCgiRestriction").GetCollection();
                Assert.Equal(@"%windir%\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", isapi.Single(e => (string)e.Attributes["allowed"].Value == "true").Attributes["path"].Value);
            }
        }

        [Fact]
        public void UninstallDisablesTheFeaturesInstallEnabled()
        {
            IISManager.InstallIIS("v4.0.30319");
            IISManager.UnInstallIIS();
            // Uninstall removes the Features property altogether, so it reads null rather than an
            // empty list.
            Assert.Null(Prop("", "Features"));
        }

        [Fact]
        public void NewSiteTakesTheLowestFreeIdAndDeleteMatchesTheWholeName()
        {
            IISManager.CreateNewWebSite(Site("AB", "81"));
            IISManager.CreateNewWebSite(Site("B", "82"));
            IISManager.CreateNewWebSite(Site("C(1)", "83"));
            // "AB" contains "B" but survives: deletion matches the whole name.
            IISManager.DeleteWebSiteByName("B");
            Assert.Equal("AB", Prop("1", "ServerComment"));
            // Ids 1 and 3 are still taken, so freeing 2 makes it the next id rather than 4.
            Assert.Equal("2", IISManager.GetNewWebSiteID());
            Assert.Equal("站点名称错误，不存在此站点B", Assert.Throws<Exception>(() => IISManager.DeleteWebSiteByName("B")).Message);
            // The parentheses in "C(1)" are matched literally.
            IISManager.DeleteWebSiteByName("C(1)");
            Assert.Null(IISManager.GetSiteByName("C(1)"));
        }

        [Fact]
        public void BindingInUseIsRefusedOrItsSiteStoppedAndDeleted()
        {
            IISManager.CreateNewWebSite(Site("A", "80"));
            var a = new DirectoryEntry("IIS://localhost/W3SVC/1");
            // A's second binding takes port 8080, which B uses by default; the conflict is on a
            // binding that isn't A's first.
            a.Properties["ServerBindings"].Value = new object[] { ":80:", ":8080:" };
            a.CommitChanges();
            Assert.True(IISManager.IsExistSitePort(Site("B")));
            answer = DialogResult.No;
            // Answering No refuses the new site. The prompt names the port and the site holding
            // it.
            Assert.Null(IISManager.CreateNewWebSite(Site("B")));
            Assert.StartsWith("输入的端口号【8080】已经被占用; 【A】", asked.Single());
            answer = DialogResult.Yes;
            // Answering Yes stops and deletes A, then creates B on the freed port.
            Assert.NotNull(IISManager.CreateNewWebSite(Site("B")));
            Assert.Null(IISManager.GetSiteByName("A"));
        }

        [Fact]
        public void SameSiteNameAsksBeforeReplacing()
        {
            IISManager.CreateNewWebSite(Site("A"));
            answer = DialogResult.No;
            // Each same-name create asks again. Only the accepted one replaces the site, taking
            // the new binding :81:.
            Assert.Null(IISManager.CreateNewWebSite(Site("A", "81")));
            answer = DialogResult.Yes;
            Assert.NotNull(IISManager.CreateNewWebSite(Site("A", "81")));
            Assert.Equal(new[] { "虚拟目录名称已经存在：A，是否要删除原来的虚拟目录", "虚拟目录名称已经存在：A，是否要删除原来的虚拟目录" }, asked);
            Assert.Equal(":81:", IISManager.GetSiteByName("A").Properties["ServerBindings"].Value);
        }

        [Fact]
        public void SameClassicPoolIsReusedOtherwiseAskedOrRenamed()
        {
            string path = IISManager.CreateNewAppPool(Pool(), false).Path;
            // Same name, version and Classic mode: the existing pool is reused with no prompt.
            Assert.Equal(path, IISManager.CreateNewAppPool(Pool(), false).Path);
            answer = DialogResult.No;
            Assert.Null(IISManager.CreateNewAppPool(Pool("v2.0"), false));
            answer = DialogResult.Yes;
            Assert.StartsWith("Box_", IISManager.CreateNewAppPool(Pool("v2.0"), false).Name);
            // With true, the clash is settled by renaming without a prompt. The two prompts
            // counted come from the No and Yes calls above.
            Assert.StartsWith("Box_", IISManager.CreateNewAppPool(Pool("v2.0"), true).Name);
            Assert.Equal(2, asked.Count);
            // Renaming never touches the original pool's runtime version.
            Assert.Equal("v4.0", new ServerManager().ApplicationPools["Box"].ManagedRuntimeVersion);
        }

        [Fact]
        public void SamePoolIsReusedOnlyInTheRequestedPipelineMode()
        {
            IISManager.CreateNewAppPool(Pool(), false);
            var integrated = Pool();
            integrated.Mode = ManagedPipelineMode.Integrated;
            answer = DialogResult.No;
            // A pool with the same name in another pipeline mode counts as a clash, as a version
            // change does.
            Assert.Null(IISManager.CreateNewAppPool(integrated, false));
            answer = DialogResult.Yes;
            string path = IISManager.CreateNewAppPool(integrated, false).Path;
            // Once an Integrated pool exists, the same request reuses it without a further prompt.
            Assert.Equal(path, IISManager.CreateNewAppPool(integrated, false).Path);
            Assert.Equal(2, asked.Count);
            Assert.Equal(ManagedPipelineMode.Integrated, new ServerManager().ApplicationPools[integrated.Name].ManagedPipelineMode);
        }

        [Fact]
        public void DatabaseJobsReportTheConnectionFailure()
        {
            // Nothing listens on port 1, so each job surfaces the SqlException instead of
            // returning a failure value.
            SqlConnection master = SqlHelper.Default.GetMasterDatabaseConnection("localhost", 1);
            Assert.Throws<SqlException>(() => SqlHelper.Default.BackupDataBase(master, "box", "box.bak"));
            Assert.Throws<SqlException>(() => SqlHelper.Default.ReplaceDataBase(master, "box", "box.bak"));
            Assert.Throws<SqlException>(() => SqlHelper.Default.DeleteDataBase(master, "box"));
        }
    }
}

/*
 * Builds one Windows Forms window that collects IIS site, application pool and SQL Server
 * settings, stacking one labelled row per field down the shared top offset. The buttons read the
 * fields only when clicked, and each click builds a fresh master connection through Master().
 * Install runs the IIS steps in order and then attaches the database. Backup, restore and delete
 * go straight to SqlHelper.Default inside Run, which shows either a success message or the
 * exception message.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace Lanrotec.Box.WebInstaller
{
    /// <summary>
    /// 安装窗口：站点、应用程序池、数据库的设置；安装，以及数据库的备份、还原、删除
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Y position in pixels of the next row. Add advances it by 27 per row, and the button row
        /// and the window height are taken from its final value.
        /// </summary>
        int top = 10;
        TextBox txtSiteName, txtHostIP, txtPort, txtDomain, txtPath, txtPool, txtUser, txtPassword, txtDbName, txtMdf, txtLdf, txtBackup;
        ComboBox cbVersion, cbServer, cbMode;

        public MainForm()
        {
            Text = "Lanrotec Box 站点安装";
            txtSiteName = Add(new TextBox(), "站点名称");
            txtHostIP = Add(new TextBox(), "IP 地址");
            txtPort = Add(new TextBox { Text = "80" }, "端口");
            txtDomain = Add(new TextBox(), "域名");
            txtPath = Add(new TextBox(), "站点路径");
            txtPool = Add(new TextBox(), "应用程序池");
            cbVersion = Add(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, ".NET 版本");
            cbVersion.Items.AddRange(new object[] { "v4.0.30319", "v2.0.50727" });
            cbVersion.SelectedIndex = 0;
            cbServer = Add(new ComboBox { Text = "localhost" }, "数据库服务器");
            try
            {
                cbServer.Items.AddRange(SqlHelper.GetInstances().ToArray());
            }
            catch (NotImplementedException) { } // 没有 Windows 服务列表的系统（Mono）
            cbMode = Add(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "登录方式");
            cbMode.Items.AddRange(new object[] { ConnMode.Account, ConnMode.Trust, ConnMode.File });
            cbMode.SelectedIndex = 0;
            txtUser = Add(new TextBox(), "数据库账号");
            txtPassword = Add(new TextBox { UseSystemPasswordChar = true }, "密码");
            txtDbName = Add(new TextBox(), "数据库名称");
            txtMdf = Add(new TextBox(), "数据文件(mdf)");
            txtLdf = Add(new TextBox(), "日志文件(ldf)");
            txtBackup = Add(new TextBox(), "备份文件");
            // The pool gets only the first four characters of the version, so "v4.0.30319" becomes
            // "v4.0", while Site() passes the full text. Install reports its own messages, so it
            // is not wrapped in Run.
            AddButton("安装", 10, () => Install(Site(), new AppPool { Name = txtPool.Text, FrameworkVersion = cbVersion.Text.Substring(0, 4), Mode = Microsoft.Web.Administration.ManagedPipelineMode.Classic },
                Master(), txtDbName.Text, txtMdf.Text, txtLdf.Text));
            AddButton("备份", 110, () => Run(() => SqlHelper.Default.BackupDataBase(Master(), txtDbName.Text, txtBackup.Text)));
            AddButton("还原", 210, () => Run(() => SqlHelper.Default.ReplaceDataBase(Master(), txtDbName.Text, txtBackup.Text)));
            AddButton("删除", 310, () => Run(() => SqlHelper.Default.DeleteDataBase(Master(), txtDbName.Text)));
            // The height leaves room for the button row at top + 5. The width of 420 is the
            // 120-pixel input column start, plus the 290-pixel input width, plus a 10-pixel
            // margin.
            ClientSize = new Size(420, top + 40);
        }

        /// <summary>
        /// Puts the label at x=10, 3 pixels lower so it lines up with the text, and the control at
        /// x=120. It then moves top down 27 pixels and returns the same control so the caller can
        /// keep it in a field.
        /// </summary>
        T Add<T>(T box, string label) where T : Control
        {
            Controls.Add(new Label { Text = label, Left = 10, Top = top + 3, Width = 105 });
            box.SetBounds(120, top, 290, 22);
            Controls.Add(box);
            top += 27;
            return box;
        }

        /// <summary>
        /// Does not advance top, so the four buttons at x = 10, 110, 210 and 310, each 95 pixels
        /// wide, share one row.
        /// </summary>
        void AddButton(string text, int left, Action click)
        {
            Button button = new Button { Text = text, Left = left, Top = top + 5, Width = 95 };
            button.Click += (s, e) => click();
            Controls.Add(button);
        }

        WebSiteInfo Site()
        {
            return new WebSiteInfo { SiteName = txtSiteName.Text, HostIP = txtHostIP.Text, PortNum = txtPort.Text, BindDomain = txtDomain.Text, WebPath = txtPath.Text, DefaultDoc = "Default.aspx", FrameworkVersion = cbVersion.Text };
        }

        /// <summary>
        /// master 库连接：账号方式用账号、密码，信任和文件方式用 Windows 集成登录
        /// </summary>
        SqlConnection Master()
        {
            // The cast relies on the combo holding ConnMode values, as added in the constructor.
            // The overload without a user passes an empty one.
            return (ConnMode)cbMode.SelectedItem == ConnMode.Account
                ? SqlHelper.Default.GetMasterDatabaseConnection(cbServer.Text, txtUser.Text, txtPassword.Text)
                : SqlHelper.Default.GetMasterDatabaseConnection(cbServer.Text);
        }

        /// <summary>
        /// The exception is caught and only its message is shown, so the window stays usable after
        /// a failed job.
        /// </summary>
        static void Run(Action job)
        {
            try
            {
                job();
                Prompt.Show("完成");
            }
            catch (Exception ex)
            {
                Prompt.Show(ex.Message);
            }
        }

        /// <summary>
        /// 安装：检测/安装 IIS，创建应用程序池，创建站点，指定应用程序池，允许 ASP.NET，启动站点，附加数据库
        /// </summary>
        internal static bool Install(WebSiteInfo site, AppPool pool, SqlConnection master, string dbName, string mdfFile, string ldfFile)
        {
            // An empty site name stops the install before IIS or SQL Server is touched.
            if (string.IsNullOrEmpty(site.SiteName))
            {
                Prompt.Show("请输入站点名称");
                return false;
            }
            try
            {
                // An empty version string is taken to mean IIS is absent.
                if (IISManager.GetIISVersion() == string.Empty)
                    IISManager.InstallIIS(site.FrameworkVersion);
                var appPool = IISManager.CreateNewAppPool(pool, false);
                // If the pool is null, no site is created. Both null cases return false with no
                // message from this method.
                var root = appPool == null ? null : IISManager.CreateNewWebSite(site);
                if (root == null)
                    return false;
                IISManager.AssignAppPool(root, appPool);
                IISManager.OpenISAPI(pool.FrameworkVersion, site.FrameworkVersion);
                // Looks up the site number by name, so it must come after CreateNewWebSite.
                IISManager.StartWebSite(IISManager.GetWebSiteNum(site.SiteName));
                // Runs last; if it throws, the catch reports it, but the site is already created
                // and started.
                SqlHelper.Default.AddDataBase(master, dbName, mdfFile, ldfFile);
                Prompt.Show("安装完成");
                return true;
            }
            catch (Exception ex)
            {
                Prompt.Show(ex.Message);
                return false;
            }
        }
    }
}

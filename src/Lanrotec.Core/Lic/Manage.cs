using System;
using System.IO;
using System.Text;
using System.Net.NetworkInformation;
using System.Management;
using System.Web;
using Lanrotec.Core.Lic.Entities;
using Newtonsoft.Json;
using System.Web.UI;

namespace Lanrotec.Core.Lic
{
    public partial class Manage
    {
		public IManageHandler Handler { get; set; }
		private string vCode = "";

		public string LicFile;
		public string RelativeApp;
		public string CheckReturn;
		public string Product;
		public string Version;
		public string TrialContent;
		public string[] CheckUrls;

		private string _random;

		private string _hostUrl;

		private LicenseStatus.LicenseState State { get; set; }

		private DateTime _lastCalculateDate;

		/// <summary>
		/// 是否已经检测过
		/// </summary>
		private bool isCheckedAlready = false;

		private string _Error;

		private License _lic;

		//客户端检测码
		private string HardNo;

        //特征
        private string Feature;

        //过期退出时间倒计时
        private int _exitSecond = 60;

		/// <summary>
		/// 扩展功能
		/// </summary>
        public bool HasModule(string module)
        {
            return true;
        }

        public bool IsFree
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// 构造方法
		/// </summary>
		/// <param name="vCode">输入的注册码</param>
		public Manage(string vCode)
        {
			this.vCode = vCode;
		}

		/// <summary>
		/// 从服务器上获取验证码
		/// </summary>
        private void AutoRegister()
        {
			RegisterQuery query = new RegisterQuery();

			query.HardNo = this.GetHardNO();

			query.Product = this.Product;

			query.Version = this.Version;

			vCode = query.Reg().Content;
        }

		/// <summary>
		/// 判断是否免费使用
		/// </summary>
		/// <returns></returns>
		private bool IsFreeUse()
		{
			return true;
		}

		/// <summary>
		/// 当前授权码信息
		/// </summary>
		public License Lic
		{
			get { return _lic; }
		}

		/// <summary>
		/// 加密文本
		/// </summary>
		/// <param name="text">原文</param>
		/// <returns></returns>
		internal static string EncryptText(string text)
		{
			return EncryptHelper.Create("YOUR_ENCRYPTION_KEY").Encrypt(text);
		}

		/// <summary>
		/// 获取硬件编码
		/// </summary>
		/// <returns></returns>
		public string GetHardNO()
		{
			// The value is cached once it is non-blank. If no adapter reports a MAC address, WMI
			// is queried again on every call.
			if(string.IsNullOrWhiteSpace(this.HardNo))
			{
				this.HardNo = GetClientMacAddress().ToString();
			}

			return this.HardNo;
		}

		private string GetClientMacAddress()
		{
			StringBuilder result = new StringBuilder();

			ManagementClass MAC = new ManagementClass("Win32_NetworkAdapterConfiguration");

			ManagementObjectCollection con = MAC.GetInstances();

			// Adapter MAC addresses are joined in WMI enumeration order with no separator, so
			// adding, removing or reordering adapters changes the hardware number.
			foreach (ManagementObject mo in con)
			{
				if (mo["MacAddress"] != null)
				{
					result.Append(mo["MacAddress"].ToString());
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// 向版权授权中心注册
		/// </summary>
        public void Register()
        {
			RegisterQuery query = new RegisterQuery();

			query.HardNo = this.GetHardNO();

			query.Feature = this.Feature;

			query.Product = this.Product;

			query.Version = this.Version;

			vCode = query.Reg().Content;

			// The code returned by the service replaces the constructor's code before the check
			// runs.
			this.Check();
        }

		private string Common(bool isPost, string queryParam)
		{
			string result = "";

           
            return result;
		}

        /// <summary>
        /// 验证授权
        /// </summary>
		public void DoCheck()
		{
			
		}

		/// <summary>
		/// 错误分支
		/// </summary>
		/// <param name="code"></param>
		/// <param name="hardNo"></param>
		/// <param name="hardNoLic"></param>
		private void GotoError(string code, string hardNo, bool hardNoLic)
		{
		}

		/// <summary>
		/// 客户端检查过期
		/// </summary>
		public void CheckEndByClient()
		{
			// A licence whose Code is "2" takes the same error branch as an expired one, whatever
			// its dates. _lic must already be loaded, or this throws.
			if (this._lic.Code.CompareTo("2") == 0)
				GotoError("2", this.GetHardNO(), true);

            // The licence stays valid for DelayDay days past enTime: an enTime of 1 March with
            // DelayDay 7 fails only once the current time passes 8 March.
            if (this._lic.enTime.AddDays(this._lic.DelayDay) < DateTime.Now)
                GotoError("2", this.GetHardNO(), true);

        }

		/// <summary>
		/// 退出
		/// </summary>
		/// <param name="err"></param>
		private void ExitProcess(string err)
		{
            //重载判断
            if (this.Handler != null && this.Handler.checkReload() == true && _exitSecond > 0)
            {
                _exitSecond--;

                return;
            }

            this.TrialContent = err;

			DeleteLocalLicFile();
		}

        /// <summary>
        /// 验证，返回是否已读到授权信息
        /// </summary>
		public bool Check()
        {
			//保存授权信息文件
			string path = "";

			// This needs a live HttpContext. LicFile is taken relative to the site root.
			path = HttpContext.Current.Server.MapPath("~/") + this.LicFile;
			if (File.Exists(path))//授权文件已经存在
			{
				this.Save(File.ReadAllText(path), path);
			}
			else//授权文件不存在
			{
				this.LoadFromHttp();
			}
			return _lic != null && !_lic.IsError;
		}

		/// <summary>
		/// 获取共服务器的Web路径
		/// </summary>
		/// <returns></returns>
		public string GetServiceUrlPart()
		{
			// Only the first check URL is used, so CheckUrls must hold at least one entry.
			string url = this.CheckUrls[0];
			var name = "name=" + HttpUtility.UrlEncode(EncryptHelper.Create("YOUR_ENCRYPTION_KEY").Encrypt(Product.ToUpper())) + "&";

			url += "?" + name;

			_hostUrl = HttpContext.Current.Request.IsLocal ? "[中转]" : Get();

			url += "clienthost=" + HttpUtility.UrlEncode(EncryptHelper.Create("YOUR_ENCRYPTION_KEY").Encrypt(_hostUrl));

			return url;
		}

		/// <summary>
		/// 保存授权信息文件并读入授权码信息
		/// </summary>
		private void Save(string content, string path)
		{
			File.WriteAllText(path, content);
			_lic = JsonConvert.DeserializeObject<License>(content);
			_lic.SetManager(this);
		}

		/// <summary>
		/// 从授权中心取授权信息，取不到时走错误分支
		/// </summary>
		private void LoadFromHttp()
		{
			string content = Common(false, GetServiceUrlPart());
			if (string.IsNullOrEmpty(content))
				GotoError("1", this.GetHardNO(), false);
			else
				this.Save(content, HttpContext.Current.Server.MapPath("~/") + this.LicFile);
		}

		private void DeleteLocalLicFile()
		{
			string path = HttpContext.Current.Server.MapPath("~/") + this.LicFile;
			if (File.Exists(path)) File.Delete(path);
		}

		/// <summary>
		/// 客户端主机地址
		/// </summary>
		private string Get()
		{
			return HttpContext.Current.Request.Url.Host;
		}
    }
}

using System.Web;
using Lanrotec.BaseCenter.Core;
using Lanrotec.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core.Ajax;

namespace Lanrotec.BaseCenter.Services
{
	public class RoleService : Lanrotec.BaseCenter.Core.RoleServiceBase
	{
		/// <summary>
		/// Save, Delete and AssignUser carry the same Pass attribute value; the other methods here
		/// have none.
		/// </summary>
		[Pass("00000000-BA00-0000-7000-000000000000")]
		public static ActionResult Save()
		{
			// Every method in this class returns null, including the string returned by
			// GetPublicRoleId.
			return null;
		}

		[Pass("00000000-BA00-0000-7000-000000000000")]
		public static ActionResult Delete()
		{
			return null;
		}

		public static PageResult PageData()
		{
			return null;
		}

		public static ActionResult GetById()
		{
			return null;
		}

		public static ActionResult Authority()
		{
            return null;
		}

		public static ActionResult GetAuthorityInfo()
		{
			return null;
        }

        public static ActionResult GetUserInfos()
        {
            return null;
        }
        
        [Pass("00000000-BA00-0000-7000-000000000000")]
        public static ActionResult AssignUser()
        {
            return null;
        }

        /// <summary>
        /// Unlike the other methods, this one takes an argument and returns a plain string rather
        /// than an ActionResult.
        /// </summary>
        public static string GetPublicRoleId(string roleName)
        {
            return null;
        }

		public static ActionResult RuleNames()
		{
			return null;
		}
	}
}

/*
 * License management hook: it rebuilds a check URL from a byClient flag and a URL, reports a data
 * count for a License as a string, and exposes a validation code.
 */
namespace Lanrotec.Core.Lic
{
	public interface IManageHandler
	{
		string ReBuildCheckUrl(bool byClient, string url);

		string CheckDataCount(License lic);

		string ValidateCode { get; }

		/// <summary>
		/// 过期后是否还在重载宽限中
		/// </summary>
		bool checkReload();
	}
}

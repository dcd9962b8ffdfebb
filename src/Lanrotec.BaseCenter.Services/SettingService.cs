/*
 * Subclasses SettingServiceBase with no added members, inheriting all its behavior unchanged.
 */
using System.Web;
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.BaseCenter.Services
{
	public class SettingService : Lanrotec.BaseCenter.Core.SettingServiceBase
	{
	}
}

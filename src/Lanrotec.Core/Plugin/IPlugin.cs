/*
 * Plugin contract: an initialization call and a string Key.
 */
using System.Web.Compilation;
using Lanrotec.Core.Plugin;

namespace Lanrotec.Core.Plugin
{
	public interface IPlugin
	{
		void InitPlugin();

		string Key { get; }
	}
}

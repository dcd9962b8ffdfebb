/*
 * Reports a line and column position, with HasLineInfo saying whether one is available.
 */
namespace Newtonsoft.Json
{
	public interface IJsonLineInfo
	{
		bool HasLineInfo();

		int LineNumber
		{
			get;
		}

		int LinePosition
		{
			get;
		}
	}
}

/*
 * Integer codes keyed by file format name, plus a validfile member whose value lies far outside
 * the others.
 */
namespace Lanrotec.Core.IO
{
	public enum FileExtensions
	{
		jpg = 255216,
		gif = 7173,
		png = 13780,
		swf = 6787,
		rar = 8297,
		zip = 8075,
		_7z = 55122,
		validfile = 9999999
	}
}

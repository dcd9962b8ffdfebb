/*
 * Whether null values are included, the zero default, or ignored.
 */
namespace Newtonsoft.Json
{
    public enum NullValueHandling
	{
        Include,
        Ignore
    }
}

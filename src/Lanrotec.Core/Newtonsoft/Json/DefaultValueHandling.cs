/*
 * Whether members holding default values are included, the zero default, or ignored.
 */
namespace Newtonsoft.Json
{
    public enum DefaultValueHandling
	{
        Include,
        Ignore
    }
}

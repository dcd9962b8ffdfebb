/*
 * Whether a missing member is ignored, the zero default, or treated as an error.
 */
namespace Newtonsoft.Json
{
    public enum MissingMemberHandling
	{
        Ignore,
        Error
    }
}

/*
 * Reference loop choice: Error at 0, the enum's default, then Ignore and Serialize.
 */
namespace Newtonsoft.Json
{
    public enum ReferenceLoopHandling
	{
        Error,
        Ignore,
        Serialize
    }
}

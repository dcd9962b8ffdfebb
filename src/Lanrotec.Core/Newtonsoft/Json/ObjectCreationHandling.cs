/*
 * Object creation choice: Auto at 0, Reuse at 1 or Replace at 2.
 */
namespace Newtonsoft.Json
{
    public enum ObjectCreationHandling
	{
        Auto,
        Reuse,
        Replace
    }
}

/*
 * Output layout choice for JSON text: None at 0, Indented at 1.
 */
namespace Newtonsoft.Json
{
    public enum Formatting
	{
        None,
        Indented
    }
}

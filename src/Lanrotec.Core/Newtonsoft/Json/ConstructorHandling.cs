/*
 * Two constructor options: Default at 0, or allowing a non-public default constructor.
 */
namespace Newtonsoft.Json
{
    public enum ConstructorHandling
	{
        Default,
        AllowNonPublicDefaultConstructor
    }
}

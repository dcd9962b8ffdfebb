/*
 * Four modes for writing DateTime values, from Local at 0 through RoundtripKind at 3.
 */
namespace Newtonsoft.Json.Converters
{
    public enum JsonDateTimeSerializationMode
	{
        Local,
        Utc,
        Unspecified,
        RoundtripKind
    }
}

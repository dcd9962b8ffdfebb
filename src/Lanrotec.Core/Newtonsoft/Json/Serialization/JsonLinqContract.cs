/*
 * Declares a JsonContract subclass that adds no members of its own.
 */
namespace Newtonsoft.Json.Serialization
{
    public class JsonLinqContract : JsonContract
    {
    }
}

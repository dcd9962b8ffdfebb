/*
 * Requirement level for a value: Default at 0, AllowNull at 1, Always at 2.
 */
namespace Newtonsoft.Json
{
    public enum Required
    {
        Default,
        AllowNull,
        Always
    }
}

/*
 * Member selection mode: OptOut at 0, the enum's default value, or OptIn at 1.
 */
namespace Newtonsoft.Json
{
    public enum MemberSerialization
	{
        OptOut,
        OptIn
    }
}

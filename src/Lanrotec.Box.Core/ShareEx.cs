using System.Linq;
using System.Linq.Expressions;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;

public static class ShareEx
{
    /// <summary>
    /// Tests the share's Power bit field against a single SharePower flag.
    /// </summary>
    public static bool HasPower(this Share share, SharePower power)
    {
        return HasPower(share.Power, power);
    }

    public static bool HasPower(int powers, SharePower power)
    {
        // SharePower.All grants every power, whatever other bits are set.
        if ((SharePower)powers == SharePower.All)
            return true;
        // Any overlapping bit counts as a match, so a power made of several bits passes when only
        // one of them is set.
        if ((powers & (int)power) != 0)
            return true;
        return false;
    }
}

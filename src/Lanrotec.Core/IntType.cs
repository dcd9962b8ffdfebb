/*
 * Integer categories; the English members alias the Chinese-named ones, so PositiveAndZero and
 * 非负整数 are both 1, while Int is 0.
 */
namespace Lanrotec.Core
{
    public enum IntType
	{
        非负整数 = 1,
        正整数 = 2,
        负整数 = 4,
        Int = 0,
        PositiveAndZero = 非负整数,
        Positive = 正整数,
        Negative = 负整数
    }
}

/*
 * String-to-int helper that returns 0 instead of failing, e.g. for "abc", null or overflowing
 * text.
 */
namespace eVideo.NfoLib.Tools;

public static class ConvertExtension
{
    public static int ConvertToInt32(this string value)
    {
        if (!int.TryParse(value, out var intValue))
        {
            return 0;
        }

        return intValue;
    }
}

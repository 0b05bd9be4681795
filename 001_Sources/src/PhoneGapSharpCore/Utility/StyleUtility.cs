/*
 * Formats doubles as CSS text in invariant culture, so 1.5 gives "1.5px" and the fraction 0.25
 * gives "25%".
 */
using System.Globalization;
using PhoneGapSharpCore.Extend;

namespace PhoneGapSharpCore.Utility
{
    public static class StyleUtility
    {

        public static string ToPixelText(this double value)
        {
            return value.ToString(CultureInfo.InvariantCulture) + "px";
        }

        public static string ToPercentText(double value)
        {
            return ((value * 100)).ToString(CultureInfo.InvariantCulture) + "%";
        }

    }
}

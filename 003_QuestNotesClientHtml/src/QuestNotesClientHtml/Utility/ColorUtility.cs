/*
 * Formats a color as CSS rgba, with alpha A/255 cut to two decimals in invariant culture: A 128
 * gives 0.5.
 */
using System.Globalization;
using QuestNotesCommon.Model.View;

namespace QuestNotesClientHtml.Utility
{
	public static class ColorUtility
	{
		public static string ToCssRgba(this Color color)
		{
			var alpha = MathUtility.ToRoundDown(color.A/255.0, 2);
			return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", color.R, color.G, color.B, alpha);
		}
	}
}

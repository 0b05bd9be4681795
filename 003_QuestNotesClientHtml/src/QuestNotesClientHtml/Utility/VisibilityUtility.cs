/*
 * Maps true to Visible and false to Hidden, for binding booleans to element visibility.
 */
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.Utility
{
	public static class VisibilityUtility
	{
		public static Visibility ToVisible(this bool isVisible)
		{
			if (isVisible)
			{
				return Visibility.Visible;
			}
			return Visibility.Hidden;
		}
	}
}

/*
 * Resolves a license icon's resource path from the lowercased type name, so Reprint gives
 * Image/License/reprint.png.
 */
using QuestNotesCommon.Dependency;

namespace QuestNotesCommon.Enums
{
	public static class LicenseTypeExtend
	{
		public static string ToIconPath(this LicenseType type)
		{
			return DependencyUtility.Current.GetResourcePath(string.Format("Image/License/{0}.png", type.ToString().ToLower()));
		}
	}
}

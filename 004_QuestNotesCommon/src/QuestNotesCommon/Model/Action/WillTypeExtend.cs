/*
 * Maps a Will type to its icon image path and to the inline icon expression used in log text.
 * Default uses will.png, and any other type uses its lowercased name, for example X becomes x.png.
 */
using System;
using QuestNotesCommon.Dependency;

namespace QuestNotesCommon.Model.Action
{
    public static class WillTypeExtend
    {
        public static string ToIconPath(this WillType type)
        {
            if (type == WillType.@Default)
            {
                return DependencyUtility.Current.GetResourcePath("Image/Will/will.png");
            }
            return DependencyUtility.Current.GetResourcePath("Image/Will/" + type.ToString().ToLower() + ".png");
        }

        public static string ToExpression(this WillType type)
        {
            // The expression keeps the enum name's original case, while the icon path lowercases
            // it.
            return "[icon:will:" + type.ToString() + "]";
        }
    }
}

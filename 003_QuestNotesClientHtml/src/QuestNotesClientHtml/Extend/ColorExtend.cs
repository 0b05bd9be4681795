/*
 * Adds a Color extension that produces a CSS rgba(r,g,b,a) string by delegating to ColorUtility.
 */
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Model.View;

namespace QuestNotesClientHtml.Extend
{
    /// <summary>
    /// 色の拡張クラス
    /// </summary>
    public static class ColorExtend
    {
        /// <summary>
        /// スタイルシートの色指定(rgba(r,g,b,a))にする
        /// </summary>
        /// <param name="color">色</param>
        public static string ToColorStyle(this Color color)
        {
            return ColorUtility.ToCssRgba(color);
        }
    }
}

using System.Collections.Generic;

namespace QuestNotesCommon.Extend
{
    /// <summary>
    /// 文字列拡張クラス
    /// </summary>
    public static class StringExtend
    {
        /// <summary>
        /// 文字数が増えている場合、表示する文字数を制限する
        /// </summary>
        /// <param name="content">対象の文字列</param>
        /// <param name="count">表示する最大文字数</param>
        public static string RemoveIf(this string content,int count)
        {
            //指定されている文字より大きい場合は
            if (content != null && content.Length > count)
                return content.Remove(count) + "...";
            else
                return content;
        }
    }
}

using System.ComponentModel;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Extend
{    /// <summary>
    /// PropertyChangedEventArgsの拡張クラス
    /// </summary>
    public static class PropertyChangedEventArgsExtend
    {
        /// <summary>
        /// プロパティ名と一致するか判定
        /// </summary>
        /// <param name="args"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsPropertyOf(this PropertyChangedEventArgs args, string value)
        {
            // Ordinal, case-sensitive comparison. A null PropertyName matches only a null value.
            return args.PropertyName == value;
        }
    }
}

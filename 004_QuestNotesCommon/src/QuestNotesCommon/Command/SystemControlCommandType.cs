using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// システムコントロールに対する操作の種類
    /// </summary>
    public enum SystemControlCommandType
    {
        /// <summary>
        /// 表示する
        /// </summary>
        [Label("表示")]
        Show,

        /// <summary>
        /// 非表示にする
        /// </summary>
        [Label("非表示")]
        Hide,
    }
}

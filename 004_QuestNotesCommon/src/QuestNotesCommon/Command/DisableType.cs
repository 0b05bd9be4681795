using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 禁止する操作の種類
    /// </summary>
    public enum DisableType
    {
        /// <summary>
        /// ボードの操作
        /// </summary>
        [Label("ボード")]
        Board,

        /// <summary>
        /// チャットの発言
        /// </summary>
        [Label("メッセージ")]
        Message,
    }
}

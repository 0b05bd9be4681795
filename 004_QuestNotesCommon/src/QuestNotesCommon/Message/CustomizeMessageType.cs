using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// カスタマイズメッセージ種別
    /// </summary>
    public enum CustomizeMessageType
    {
        /// <summary>
        /// スキル
        /// </summary>
        [Label("スキル")]
        Skill,

        /// <summary>
        /// アイテム
        /// </summary>
        [Label("アイテム")]
        Item,
    }
}

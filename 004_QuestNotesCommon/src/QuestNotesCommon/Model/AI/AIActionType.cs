using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.AI
{
    /// <summary>
    /// AIアクション種別
    /// </summary>
    public enum AIAcitonType
    {
        /// <summary>
        /// デフォルト
        /// </summary>
        Default,

        /// <summary>
        /// スキル
        /// </summary>
        Skill,

        /// <summary>
        /// アイテム
        /// </summary>
        Item,
    }
}

using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.AI
{
    /// <summary>
    /// AIアイテムの種別（キャラクターが持つAIアイテムのリスト）
    /// </summary>
    public enum AIType
    {
        /// <summary>
        /// アクション（AIItems）
        /// </summary>
        [Label("アクション")]
        Action,

        /// <summary>
        /// リアクション（AIItemsReaction）
        /// </summary>
        [Label("リアクション")]
        Reaction,

        /// <summary>
        /// デフォルト（AIItemsDefault）
        /// </summary>
        [Label("デフォルト")]
        Default,
    }
}

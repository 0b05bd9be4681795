namespace QuestNotesCommon.Message
{
    /// <summary>
    /// Database message kind. Values are implicit from 0 (Character), so reordering changes each
    /// member's number.
    /// </summary>
    public enum DatabaseMessageType
    {
        /// <summary>
        /// キャラクター
        /// </summary>
        Character,

        /// <summary>
        /// スキル
        /// </summary>
        Skill,

        /// <summary>
        /// アイテム
        /// </summary>
        Item,

        /// <summary>
        /// アイテムシリーズ
        /// </summary>
        ItemSeries,

        /// <summary>
        /// クラス
        /// </summary>
        Class,
    }
}

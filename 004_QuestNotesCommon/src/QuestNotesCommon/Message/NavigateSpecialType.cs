namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ナビゲート特殊タイプ
    /// </summary>
    public enum NavigateSpecialType
    {
        /// <summary>
        /// ホームポイント
        /// </summary>
        HomePoint,

        /// <summary>
        /// クエストポイント
        /// </summary>
        QuestPoint,
    }
}

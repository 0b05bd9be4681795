namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 管理者メッセージ種別
    /// </summary>
    public enum AdminMessageType
    {
        /// <summary>
        /// シナリオ
        /// </summary>
        Scenairo,

        /// <summary>
        /// レビュー
        /// </summary>
        Review,
    }
}

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 履歴処理メッセージ種別
    /// </summary>
    public enum HistoryMessageType
    {
        /// <summary>
        /// 取得
        /// </summary>
        Get,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,
    }
}

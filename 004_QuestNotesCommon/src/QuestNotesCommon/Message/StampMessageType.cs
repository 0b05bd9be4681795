namespace QuestNotesCommon.Message
{
    /// <summary>
    /// スタンプメッセージ種別
    /// </summary>
    public enum StampMessageType
    {
        /// <summary>
        /// 作成
        /// </summary>
        Create,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,
    }
}

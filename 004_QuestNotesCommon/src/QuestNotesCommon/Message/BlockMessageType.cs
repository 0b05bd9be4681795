namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ブロック処理タイプ
    /// </summary>
    public enum BlockMessageType
    {
        /// <summary>
        /// 追加
        /// </summary>
        Add,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,
    }
}

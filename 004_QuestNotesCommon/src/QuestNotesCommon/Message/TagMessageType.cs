namespace QuestNotesCommon.Message
{
    /// <summary>
    /// タグメッセージタイプ
    /// </summary>
    public enum TagMessageType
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

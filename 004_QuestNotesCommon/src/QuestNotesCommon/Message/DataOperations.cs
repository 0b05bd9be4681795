namespace QuestNotesCommon.Message
{
    /// <summary>
    /// データ操作
    /// </summary>
    public enum DataOperations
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

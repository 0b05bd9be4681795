namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 保管庫メッセージ種別
    /// </summary>
    public enum RepositoryMessageType
    {
        /// <summary>
        /// 追加
        /// </summary>
        Add,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,

        /// <summary>
        /// お金の設定
        /// </summary>
        SetMoney,
    }
}

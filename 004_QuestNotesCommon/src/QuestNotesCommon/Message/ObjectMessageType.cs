namespace QuestNotesCommon.Message
{
    /// <summary>
    /// オブジェクトメッセージ種別
    /// </summary>
    public enum ObjectMessageType
    {
        /// <summary>
        /// 作成
        /// </summary>
        Create,

        /// <summary>
        /// Idにて作成
        /// </summary>
        CreateById,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,

        /// <summary>
        /// 更新
        /// </summary>
        Update
    }
}

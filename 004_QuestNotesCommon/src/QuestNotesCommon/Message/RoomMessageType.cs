namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ルームメッセージタイプ
    /// </summary>
    public enum RoomMessageType
    {
        /// <summary>
        /// 作成
        /// </summary>
        Create,

        /// <summary>
        /// 変更
        /// </summary>
        Change,

        /// <summary>
        /// 削除
        /// </summary>
        Destroy,
    }
}

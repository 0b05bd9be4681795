namespace QuestNotesCommon.Message
{
    /// <summary>
    /// クラスメッセージタイプ
    /// </summary>
    public enum ClassMessageType
    {
        /// <summary>
        /// 取得
        /// </summary>
        Get,

        /// <summary>
        /// 更新
        /// </summary>
        Up,
    }
}

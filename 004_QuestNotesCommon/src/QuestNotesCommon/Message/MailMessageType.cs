namespace QuestNotesCommon.Message
{
    /// <summary>
    /// メールメッセージ種別
    /// </summary>
    public enum MailMessageType
    {
        /// <summary>
        /// 読む
        /// </summary>
        Read,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,

        /// <summary>
        /// 保護
        /// </summary>
        Protect,

        /// <summary>
        /// 保護解除
        /// </summary>
        Unprotect
    }
}

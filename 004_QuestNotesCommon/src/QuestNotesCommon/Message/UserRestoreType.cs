namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ユーザー復旧種別
    /// </summary>
    public enum UserRestoreType
    {
        /// <summary>
        /// ユーザーIdを再送する。
        /// </summary>
        UserId,

        /// <summary>
        /// パスワードをリセットする。
        /// </summary>
        ResetPassword,
    }
}

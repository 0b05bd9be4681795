namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ログイン状態
    /// </summary>
    public enum LoginState
    {
        /// <summary>
        /// 盤面ログイン
        /// </summary>
        LoginBoard,

        /// <summary>
        /// 盤面ログアウト
        /// </summary>
        LogoutBoard,

        /// <summary>
        /// 友人ログイン
        /// </summary>
        LoginFriend,

        /// <summary>
        /// 友人ログアウト
        /// </summary>
        LogoutFriend,

        /// <summary>
        /// パーティログイン
        /// </summary>
        LoginParty,

        /// <summary>
        /// パーティログアウト
        /// </summary>
        LogoutParty,
    }
}

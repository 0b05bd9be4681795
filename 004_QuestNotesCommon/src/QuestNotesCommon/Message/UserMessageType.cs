namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ユーザーメッセージ種別
    /// </summary>
    public enum UserMessageType
    {
        /// <summary>
        /// メールアドレス
        /// </summary>
        MailAddress,

        /// <summary>
        /// ニュースレター
        /// </summary>
        NewsLetter,
    
        /// <summary>
        /// レビュー
        /// </summary>
        Review,

        /// <summary>
        /// パスワード
        /// </summary>
        Password,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,

        /// <summary>
        /// 利用可能なキャラクターId
        /// </summary>
        AvailableCharacterIds,

        /// <summary>
        /// フェデレーション解除
        /// </summary>
        UnbindFederation,
    }
}

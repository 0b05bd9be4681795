namespace QuestNotesCommon.Message
{
    /// <summary>
    /// チャットメッセージタイプ
    /// </summary>
    public enum ChatMessageType
    {
        /// <summary>
        /// パーティー
        /// </summary>
        Party,

        /// <summary>
        /// ルーム
        /// </summary>
        Room,

        /// <summary>
        /// 盤面
        /// </summary>
        Board,

        /// <summary>
        /// プライベート
        /// </summary>
        Private,

        /// <summary>
        /// 通知
        /// </summary>
        Notice,

        /// <summary>
        /// 不正操作通知
        /// </summary>
        System,

        /// <summary>
        /// ダイス
        /// </summary>
        Dice,

        /// <summary>
        /// ログ
        /// </summary>
        Log,

        /// <summary>
        /// 全体チャット
        /// </summary>
        PublicChat,

        /// <summary>
        /// 通常のチャット(PublicChat の別名)
        /// </summary>
        Normal = PublicChat,
    }
}

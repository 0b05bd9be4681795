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

        /// <summary>
        /// 盤面のチャット(Board の別名)
        /// </summary>
        Chat = Board,

        /// <summary>
        /// 会話(Board の別名)
        /// </summary>
        Talk = Board,

        /// <summary>
        /// 叫び(Board の別名)
        /// </summary>
        Shout = Board,

        /// <summary>
        /// 戦闘中の発言(Board の別名)
        /// </summary>
        Battle = Board,

        /// <summary>
        /// ささやき(Private の別名)
        /// </summary>
        Whisper = Private,

        /// <summary>
        /// エモート・スタンプ(Notice の別名)
        /// </summary>
        Emote = Notice,
    }
}

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 参加種別
    /// </summary>
    public enum AttendType
    {
        /// <summary>
        /// 盤面
        /// </summary>
        Board,

        /// <summary>
        /// パーティー
        /// </summary>
        Party,

        /// <summary>
        /// ルーム
        /// </summary>
        Room,
    }
}

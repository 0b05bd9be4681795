namespace QuestNotesCommon.Message
{
    /// <summary>
    /// パーティーメッセージタイプ
    /// </summary>
    public enum PartyMessageType
    {
        /// <summary>
        /// 作成
        /// </summary>
        Create,
    }
}

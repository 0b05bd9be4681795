namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 履歴種別
    /// </summary>
    public enum HistoryType
    {
        /// <summary>
        /// シナリオ
        /// </summary>
        Scenario,
    }
}

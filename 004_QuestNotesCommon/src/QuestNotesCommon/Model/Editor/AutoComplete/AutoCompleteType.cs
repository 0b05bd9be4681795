namespace QuestNotesCommon.Model.Editor.AutoComplete
{
    /// <summary>
    /// 自動補完タイプ
    /// </summary>
    public enum AutoCompleteType
    {
        /// <summary>
        /// 補完なし
        /// </summary>
        None, 

        /// <summary>
        /// シナリオId補完
        /// </summary>
        Scenario,

        /// <summary>
        /// 盤面Id補完
        /// </summary>
        Board,

        /// <summary>
        /// イベントId補完
        /// </summary>
        Event,
    }
}

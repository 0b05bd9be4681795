namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// 戦術モードの区分
    /// </summary>
    public static class TacticsModeInfo
    {
        /// <summary>
        /// アクティブシーンでない（ボードの探索中の）戦術モード
        /// </summary>
        public const TacticsMode Board = TacticsMode.None;
    }
}

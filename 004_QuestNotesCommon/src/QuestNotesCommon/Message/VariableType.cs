namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 変数種別
    /// </summary>
    public enum VariableType
    {
        /// <summary>
        /// キャラクター
        /// </summary>
        Character,

        /// <summary>
        /// 盤面
        /// </summary>
        Board,

        /// <summary>
        /// パーティ
        /// </summary>
        Party,

        /// <summary>
        /// グローバル
        /// </summary>
        Global,

        /// <summary>
        /// ローカル
        /// </summary>
        Local,
    }
}

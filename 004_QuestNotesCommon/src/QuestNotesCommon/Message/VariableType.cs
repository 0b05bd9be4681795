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

        /// <summary>
        /// 自分のキャラクターだけの変数(Character の別名)
        /// </summary>
        Private = Character,
    }
}

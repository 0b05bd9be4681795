namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 配信種別
    /// </summary>
    public enum BroadcastType
    {
        /// <summary>
        /// 友人
        /// </summary>
        Friend,

        /// <summary>
        /// 個人
        /// </summary>
        Personal,

        /// <summary>
        /// パーティ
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
        /// 盤面(送信者除く）
        /// </summary>
        BoardOther,

        /// <summary>
        /// シナリオ
        /// </summary>
        Scenario,

        /// <summary>
        /// 盤面を操作しているキャラクターに配信
        /// </summary>
        BoardOperator,

        /// <summary>
        /// グローバル(personalで送ったキャラクター以外の参加者に配信)
        /// </summary>
        PersonalGlobal,

        /// <summary>
        /// キャラクター
        /// </summary>
        Character,

        /// <summary>
        /// 通知(通知ビューのログ)
        /// </summary>
        Notify,

        /// <summary>
        /// 全体(盤面 Board の別名)
        /// </summary>
        All = Board,
    }
}

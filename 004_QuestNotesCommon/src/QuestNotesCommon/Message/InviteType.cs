namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 招待種別
    /// </summary>
    public enum InviteType
    {
        /// <summary>
        /// シナリオ
        /// </summary>
        Scenario,
    
        /// <summary>
        /// 友人
        /// </summary>
        Friend,

        /// <summary>
        /// 友人NPC
        /// </summary>
        FriendNpc,

        /// <summary>
        /// パーティ
        /// </summary>
        Party,   

        /// <summary>
        /// パーティNPC
        /// </summary>
        PartyNpc,

        /// <summary>
        /// パーティNPC（ゲストのみ)
        /// </summary>
        PartyNpcGuest,

        /// <summary>
        /// トレード
        /// </summary>
        Trade,

        /// <summary>
        /// トレード開始
        /// </summary>
        TradeStart,

        /// <summary>
        /// セッション
        /// </summary>
        Session,

        /// <summary>
        /// ルーム
        /// </summary>
        Room,

        /// <summary>
        /// クエスト(シナリオへの招待)
        /// </summary>
        Quest = Scenario,
    }
}

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 盤面メッセージタイプ
    /// </summary>
    public enum BoardMessageType
    {
        /// <summary>
        /// 名称
        /// </summary>
        Name,
    
        /// <summary>
        /// サウンド
        /// </summary>
        Sound,
    
        /// <summary>
        /// 画像
        /// </summary>
        Image,

        /// <summary>
        /// 所有シナリオId
        /// </summary>
        OwnerScenarioId,

        /// <summary>
        /// アクティブサウンド
        /// </summary>
        ActiveSound,
    }
}

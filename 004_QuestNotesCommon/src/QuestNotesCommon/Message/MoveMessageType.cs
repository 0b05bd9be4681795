namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 移動メッセージ種別
    /// </summary>
    public enum MoveMessageType
    {
        /// <summary>
        /// 移動
        /// </summary>
        Move,
    
        /// <summary>
        /// ジャンプ
        /// </summary>
        Jump,

        /// <summary>
        /// 停止
        /// </summary>
        Stop,
    }
}

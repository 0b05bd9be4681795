namespace QuestNotesCommon.Message
{
    /// <summary>
    /// イベント起動メッセージ種別
    /// </summary>
    public enum EventInvokeMessageType
    {
        /// <summary>
        /// 起動
        /// </summary>
        Invoke,

        /// <summary>
        /// 起動によるデータ
        /// </summary>
        InvokeData,

        /// <summary>
        /// イベント終了
        /// </summary>
        End,

        /// <summary>
        /// キャンセル
        /// </summary>
        Cancel,

        /// <summary>
        /// 起動(受信側の呼び方)
        /// </summary>
        Invoked = Invoke,
    }
}

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 移動要求処理タイプ
    /// </summary>
    public enum MoveRequestType
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// 要求
        /// </summary>
        Request,

        /// <summary>
        /// コールバック
        /// </summary>
        Callback,
    }
}

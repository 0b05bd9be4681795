namespace QuestNotesCommon.Message
{
    /// <summary>
    /// Variable operation kind. Get is 0, so default(VariableOperationType) means Get.
    /// </summary>
    public enum VariableOperationType
    {
        /// <summary>
        /// 取得
        /// </summary>
        Get,

        /// <summary>
        /// 設定
        /// </summary>
        Set,
    }
}

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// シナリオメッセージタイプ
    /// </summary>
    public enum ScenarioMessageType
    {
        /// <summary>
        /// 作成
        /// </summary>
        Create,

        /// <summary>
        /// 削除
        /// </summary>
        Delete,

        /// <summary>
        /// 更新
        /// </summary>
        Update,

        /// <summary>
        /// メタ情報更新
        /// </summary>
        UpdateMeta,

        /// <summary>
        /// 複製
        /// </summary>
        Clone,
    }
}

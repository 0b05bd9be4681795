namespace QuestNotesClientHtml.View
{
    /// <summary>
    /// ポップアップの表示位置
    /// </summary>
    public enum PopupPosition
    {
        /// <summary>
        /// ウィンドウの中央に表示
        /// </summary>
        Window,

        /// <summary>
        /// 画面の中央に表示
        /// </summary>
        Origin,

        /// <summary>
        /// 指定した要素に表示
        /// </summary>
        ElementId,

        /// <summary>
        /// マウス位置に表示
        /// </summary>
        Cursor,
    }
}

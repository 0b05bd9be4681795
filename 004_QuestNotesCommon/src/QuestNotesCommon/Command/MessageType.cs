using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// メッセージ表示の種類
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// メッセージウィンドウに表示する
        /// </summary>
        [Label("ウィンドウ")]
        Window,

        /// <summary>
        /// 画面上部のお知らせとして表示する
        /// </summary>
        [Label("プッシュ")]
        Push,

        /// <summary>
        /// システムメッセージとしてログに表示する
        /// </summary>
        [Label("システム")]
        System,
    }
}

using System;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// システムメッセージビューに表示するメッセージです。
    /// </summary>
    public class SystemMessage : IQueueMessage
    {
        /// <summary>
        /// メッセージのIDを取得または設定します。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 表示するテキストを取得または設定します。
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// キャンセルしたときの処理を取得または設定します。nullならキャンセルできません。
        /// </summary>
        public Action Action { get; set; }
    }
}

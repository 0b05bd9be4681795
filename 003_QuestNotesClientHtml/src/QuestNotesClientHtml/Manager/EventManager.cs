/*
 * Makes the HTML client run board enter events by always reporting them as enabled.
 */
using QuestNotesCommon.Model.Event;

namespace QuestNotesClientHtml.Manager
{
    /// <summary>
    /// HTMLクライアントのイベント管理です。
    /// </summary>
    public class EventManager : EventManagerBase
    {
        /// <summary>
        /// プレイするクライアントなので、ボード開始時のイベントを実行します。
        /// </summary>
        public override bool IsEnableBoardEnterEvent
        {
            get { return true; }
        }
    }
}

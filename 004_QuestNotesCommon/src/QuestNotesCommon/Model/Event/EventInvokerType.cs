/*
 * Scope at which an event runs. The choices are inheriting the caller's setting, personal, party,
 * whole board or a card.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Event
{
    public enum EventInvokerType
    {
        [Description("呼び出し元と同じ設定を指定します。")]
        [Label("継承")]
        Inherit,

        [Description("個人用のイベントを指定します。")]
        [Label("個人")]
        Personal,

        /// <summary>
        /// Party and Card are Browsable(false). Inherit is value 0 and therefore the default.
        /// </summary>
        [Description("パーティー全員で同期するイベントを指定します。")]
        [Label("パーティー")]
        [Browsable(false)]
        Party,

        [Description("ボード全員で同期するイベントを指定します。")]
        [Label("全員")]
        Board,

        [Description("カードのイベントを指定します。")]
        [Label("カード")]
        [Browsable(false)]
        Card
    }
}

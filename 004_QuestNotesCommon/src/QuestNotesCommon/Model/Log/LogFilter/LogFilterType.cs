/*
 * Top-level log message categories: chat, notice, private talk and system.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Log.LogFilter
{
    public enum LogFilterType
    {
        [Description("チャットメッセージを指定します。")]
        [Label("チャット")]
        Chat,

        [Description("ノーティスメッセージを指定します。")]
        [Label("ノーティス")]
        Notice,

        [Label("トーク")]
        [Description("トーク（個人チャット）メッセージを指定します。")]
        Private,

        [Description("システムメッセージを指定します。")]
        [Label("システム")]
        System
    }
}

/*
 * Selects chat messages by source, party or friend, for log filtering.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Log.LogFilter
{
    public enum CharacterLogFilterType
    {
        [Label("パーティー")]
        [Description("パーティーからのチャットを指定します。")]
        Party,

        [Label("フレンド")]
        [Description("フレンドからのチャットを指定します。")]
        Friend,
    }
}

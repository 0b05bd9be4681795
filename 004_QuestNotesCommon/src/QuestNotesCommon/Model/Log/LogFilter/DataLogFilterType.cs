/*
 * Selects log messages that contain dice results or detail data.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Log.LogFilter
{
    public enum DataLogFilterType
    {
        [Description("ダイスを含むメッセージを指定します。")]
        [Label("ダイス")]
        Dice,

        [Description("詳細データを含むメッセージを指定します。")]
        [Label("詳細データ")]
        Detail
    }
}

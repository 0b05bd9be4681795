/*
 * Category tags with display labels; None is zero, shows a dash and is the default.
 */
using System;

namespace QuestNotesCommon.Enums
{
    public enum CategoryTag
    {
        [Attribute.Label("-")]
        None = 0,
        [Attribute.Label("バトル")]
        Battle,
        [Attribute.Label("アドベンチャー")]
        Adventure,
        [Attribute.Label("パズル")]
        Puzzle,
        [Attribute.Label("その他")]
        Other
    }
}

/*
 * Location category tags for an open board with display labels; None is zero and shows a dash.
 */
using System;

namespace QuestNotesCommon.Enums
{
    public enum OpenBoardCategoryTags
    {
        [Attribute.Label("-")]
        None = 0,
        [Attribute.Label("街・都市")]
        City,
        [Attribute.Label("フィールド")]
        Wildanes,
        [Attribute.Label("ダンジョン")]
        Dungeon
    }
}

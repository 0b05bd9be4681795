/*
 * Chooses a target by distance or as the farthest or nearest character.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Target
{
    public enum SpecialRangeType
    {
        [Description("距離数で判定します。")]
        [Browsable(false)]
        [Label("距離数")]
        None,

        [Description("最も遠いキャラクターを指定します。")]
        [Label("最も遠い")]
        Farthest,

        [Label("最も近い")]
        [Description("最も近いキャラクターを指定します。")]
        Nearest,

        /// <summary>
        /// Range aliases None, value 0, which is Browsable(false) and means plain distance.
        /// </summary>
        Range = None
    }
}

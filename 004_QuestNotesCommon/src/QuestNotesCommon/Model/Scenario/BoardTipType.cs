/*
 * Board tip kinds. None is first, so a default value is 0.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Scenario
{
    public enum BoardTipType
    {
        None,

        Normal,

        Water,
    }
}

/*
 * Identifies a condition by its type or by its id.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum ConditionTriggerType
    {
        [Label("状態タイプ")]
        ConditionType,

        [Label("状態ID")]
        ConditionId
    }
}

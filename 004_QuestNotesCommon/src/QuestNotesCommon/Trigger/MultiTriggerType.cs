/*
 * Chooses how several triggers combine, all of them or any one, giving each member a joining
 * phrase and a display label.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum MultiTriggerType
    {
        [Label("、かつ、", "connection")]
        [Label("すべてのトリガーが有効")]
        And,
        [Label("、または、", "connection")]
        [Label("どれかのトリガーが有効")]
        Or,
    }
}

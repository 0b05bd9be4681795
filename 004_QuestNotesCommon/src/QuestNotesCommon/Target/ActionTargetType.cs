/*
 * Chooses the actor or the target of an action. Invoker aliases Actor, value 0.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Target
{
    public enum ActionTargetType
    {
        [Label("行動者")]
        [Description("アクションの行動者を指定します。")]
        Actor,

        [Description("アクションの対象者を指定します。")]
        [Label("対象者")]
        Target,

        Invoker = Actor
    }
}

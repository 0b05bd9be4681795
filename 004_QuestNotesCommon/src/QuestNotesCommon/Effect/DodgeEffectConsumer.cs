/*
 * Gives the shared check-reaction consumer the dodge type name for logs and the board object text
 * key.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Effect
{
    [ConsumerType(typeof(DodgeEffect))]
    public class DodgeEffectConsumer : CheckReactionEffectConsumerBase<DodgeEffect>
    {
        protected override string GetTypeName()
        {
            return "回避";
        }

        protected override string GetBoardObjectText()
        {
            return "Dodge";
        }
    }
}

/*
 * A consumer for ResistEffect that only supplies a display type name and a board object text. All
 * other behavior is inherited from CheckReactionEffectConsumerBase.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model;
using QuestNotesCommon.Enums;
namespace QuestNotesCommon.Effect
{
    [ConsumerType(typeof(ResistEffect))]
    public class ResistEffectConsumer : CheckReactionEffectConsumerBase<ResistEffect>
    {
        protected override string GetTypeName()
        {
            return "抵抗";
        }

        protected override string GetBoardObjectText()
        {
            return "Resist";
        }
    }
}

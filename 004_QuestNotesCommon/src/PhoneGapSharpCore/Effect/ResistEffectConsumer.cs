using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Piece.Map;
using QuestNotesCommon.Model;
using QuestNotesCommon.DisplayModel.Map;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.EntityData.Board;
using QuestNotesCommon.Help;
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

/*
 * Narrows the candidate list to the character performing the action being reacted to. It is
 * editable only in reaction timing and reports itself as a single selection.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Event;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
namespace QuestNotesCommon.Target
{
    [Browsable(false)]
    [Header("行動者")]
    [Description("アクションを行っているキャラクターを対象に絞ります。")]
    public class ActorTarget : TargetBase
    {
        public override EditableTimingType EditableTimingType { get { return EditableTimingType.Reaction; } }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            // With no action data the candidates stay as they were. Otherwise the list ends up
            // holding at most the actor's id, and it is empty when the actor was not already a
            // candidate.
            if (context.TargetActionData != null)
            {
                var actor = targetResult.TargetCharacterIds.Where(p => p == context.TargetActionData.CharacterId).FirstOrDefault();
                targetResult.TargetCharacterIds.Clear();
                if (actor != null)
                {
                    targetResult.TargetCharacterIds.Add(actor);
                }
            }
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            return "行動者";
        }

        /// <summary>
        /// Overrides the base rule, which ties single selection to IsLocationTarget, because the
        /// result is one character.
        /// </summary>
        public override bool IsSingleSelection
        {
            get
            {
                return true;
            }
        }
    }
}

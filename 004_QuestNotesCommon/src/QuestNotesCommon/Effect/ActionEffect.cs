/*
 * Defines a generic effect that acts on its target, together with its consumer. Run only records
 * an ActualValue of 1. ActionEffectConsumer.ShowEffect invokes the board event of the target
 * character, or of the tip object at the effect's location when there is no target character,
 * passing the actor's id.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    [Description("対象に対してアクションを起こします。")]
    [Header("アクション")]
    public class ActionEffect : EffectBase
    {
        
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            // A fixed value of 1, with no dice or computation involved.
            EffectData.ActualValue = 1;
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        {
            return "対象に向かって何らかの行動する。";
        }

        public override string GetChainedText()
        {
            // Empty chained text and a timing of None, so this effect offers nothing for chaining.
            return "";
        }
         
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }
    }

    

    //================================================================================
    // ActionEffectConsumer
    //================================================================================
    [ConsumerType(typeof(ActionEffect))]
    public class ActionEffectConsumer : EffectConsumerBase<ActionEffect>
    {
        public override Task<bool> ShowEffect(Model.Entity.Character actionOwner, Character targetCharacter)
        {
            if (targetCharacter != null )
            {
                // A target character takes precedence over any tip object at the location.
                return targetCharacter.BoardObject.InvokeEvent(actionOwner.Id, true);
            } 
            var tip = UserDataManager.Scene.GetTipObject(Effect.EffectData.Location);
            if (tip != null)
            {
                return tip.InvokeEvent(actionOwner.Id, true);
            }
            // With neither a target character nor a tip object, null is returned instead of a
            // task.
            return null;
        } 
    }
}

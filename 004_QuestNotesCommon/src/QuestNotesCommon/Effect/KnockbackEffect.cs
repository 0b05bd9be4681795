/*
 * Pushes a target away from a character. Run stores a new move-context id in the tag, computes the
 * push distance, and asks a LocationSelector for the knockback location from the pushing character
 * to the target over that distance. The pushing character is the current actor, or the original
 * action's character when the target is the current actor. KnockbackEffectConsumer announces the
 * result and starts the board movement unless the location is NoLocation.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    [Header("ノックバック")]
    [Description("対象をノックバックさせます。")]
    public class KnockbackEffect : ValueEffectBase
    {
        //================================================================================
        // アクション関連
        //================================================================================
        public override void Run(IActionData currentData, IActionData action = null)
        {
            EffectData.Tag = new MoveContext().Id;
            EffectData.ActualValue = GetEffectValue(currentData, action, true);

            // The selector is created with a null argument; only its knockback lookup is used
            // here.
            var selector = new LocationSelector(null);

            if (action != null)
            {
                // If the current actor is itself the target, the push comes from action's
                // character. For example, with action by id 2 and target id 5, the location is
                // computed from 2 to 5 over ActualValue.
                if (EffectData.TargetCharacterId == currentData.CharacterId)
                {
                    var location = selector.GetKnockbackLocation(action.CharacterId, EffectData.TargetCharacterId, EffectData.ActualValue);
                    EffectData.Location = location;
                    return;
                }
            }
            // Otherwise the current actor pushes the target: the source is currentData.CharacterId
            // and the distance is ActualValue.
            var loc = selector.GetKnockbackLocation(currentData.CharacterId, EffectData.TargetCharacterId, EffectData.ActualValue);
            EffectData.Location = loc;
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        {
            var statusText = GetStatusText();
            var valueText = GetValueString(EffectData.DependencyStatus != Enums.Statuses.None);
            var endText = "する。";
            if (isContinue)
            {
                endText = "し、";
            }
            return String.Format("{0}{1}ノックバック{2}", statusText, valueText, endText);
        }

        /// <summary>
        /// Knockback always counts as negative.
        /// </summary>
        public override bool IsNegative { get { return true; } }
    }

    //================================================================================
    // KnockbackEffectConsumer
    //================================================================================
    [ConsumerType(typeof(KnockbackEffect))]
    public class KnockbackEffectConsumer : EffectConsumerBase<KnockbackEffect>
    {
        public override Task<bool> ShowEffect(Model.Entity.Character actionOwner, Character targetCharacter)
        {
            // NoLocation skips both the message and the move, and null is returned.
            if (Effect.EffectData.Location != Location.NoLocation)
            {
                // A visible target's message names its destination; a hidden one gets a message
                // without the location.
                if (targetCharacter.BoardObject.IsVisible)
                {
                    var showText = String.Format("{0}は[{1}]へノックバックした。", targetCharacter.Name, Effect.EffectData.Location);
                    ShowEffectMessage(showText);
                }
                else
                {
                    var showText = String.Format("{0}はどこかへノックバックした。", targetCharacter.Name);
                    ShowEffectMessage(showText);
                }
                 
                // Returns the move task so the caller can await the movement.
                return targetCharacter.BoardObject.MoveByEffect(Effect.EffectData.ActualValue, Effect.EffectData.Location, Effect.EffectData.Tag);
            }
            return null;
        } 
    }
}

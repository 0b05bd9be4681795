/*
 * Shows and performs a MoveEffect for the acting character. It shows a message naming the
 * destination when the mover's board object is visible and a generic message otherwise, then
 * returns the task from MoveByEffect.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    [ConsumerType(typeof(MoveEffect))]
    public class MoveEffectConsumer : EffectConsumerBase<MoveEffect>
    {
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            // A hidden mover's destination is not revealed in the message.
            if (actionOwner.BoardObject.IsVisible)
            {
                var moveText = string.Format("{0}は[{1}]へ移動した。",
                    actionOwner.Name,
                    this.Effect.EffectData.Location);

                this.ShowEffectMessage(moveText);
            }
            else
            {

                var moveText = string.Format("{0}はどこかへ移動した。",
                    actionOwner.Name);

                this.ShowEffectMessage(moveText);
            }


            // Tag carries the MoveContext Id that MoveEffect.Run stored, and ActualValue is the
            // amount Run fixed.
            return actionOwner.BoardObject.MoveByEffect(
                this.Effect.EffectData.ActualValue,
                this.Effect.EffectData.Location,
                this.Effect.EffectData.Tag);
        }
    }

}

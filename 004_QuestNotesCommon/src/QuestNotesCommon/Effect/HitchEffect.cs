/*
 * Pulls a target toward a character. Run stores a new move-context id in the tag, computes the
 * pull amount, and sets the destination to the location of the acting character. When the target
 * is the acting character itself, the destination is the location of the original action's
 * character instead. HitchEffectConsumer announces the move, naming the destination only when the
 * target's board object is visible, and returns the move task; it returns null when the location
 * is NoLocation.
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
    [Header("ヒッチ")]
    [Description("対象を引き寄せます。")]
    public class HitchEffect : ValueEffectBase
    {
        //================================================================================
        // アクション関連
        //================================================================================
        public override void Run(IActionData currentData, IActionData action = null )
        {
            // A new MoveContext id is stored so the consumer can hand it to MoveByEffect.
            EffectData.Tag = new MoveContext().Id;
            EffectData.ActualValue = GetEffectValue(currentData, action, true);

            if (action != null)
            {
                // When the target is currentData's own character, the destination becomes the
                // location of action's character instead of the actor's own location.
                if (EffectData.TargetCharacterId == currentData.CharacterId)
                {
                    var ownerCharacter = action.Character;
                    if (ownerCharacter != null)
                    {
                        EffectData.Location = ownerCharacter.Location;
                    } 
                    // Returns even when action's character is null, which leaves Location as it
                    // was.
                    return;
                }
            }
            // The default destination is the acting character's location; a null character leaves
            // Location unchanged.
            var character = currentData.Character;
            if (character != null)
            {
                EffectData.Location = character.Location;
            } 
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        {
            var statusText = GetStatusText();
            // The value text flag is true only when a dependency status exists.
            var valueText = GetValueString(EffectData.DependencyStatus != Enums.Statuses.None);
            var endText = "する。";
            if (isContinue)
            {
                endText = "し、";
            }
            return String.Format("{0}{1}ヒッチ{2}", statusText, valueText, endText);
        }

        public override bool IsNegative { get { return true; } }
    }

    

    //================================================================================
    // HitchEffectConsumer
    //================================================================================
    [ConsumerType(typeof(HitchEffect))]
    public class HitchEffectConsumer : EffectConsumerBase<HitchEffect>
    {
        public override Task<bool> ShowEffect(Model.Entity.Character actionOwner, Character targetCharacter)
        {
            // With NoLocation, nothing is announced or moved and null is returned.
            if (Effect.EffectData.Location != Location.NoLocation)
            {
                if (targetCharacter.BoardObject.IsVisible)
                {
                    var showText = String.Format("{0}は[{1}]へ引き寄せられた。", targetCharacter.Name, Effect.EffectData.Location);
                    ShowEffectMessage(showText);
                }
                else
                {
                    var showText = String.Format("{0}はどこかへ引き寄せられた。", targetCharacter.Name);
                    ShowEffectMessage(showText);
                }
                // Moves the target by ActualValue toward the stored location, using the
                // move-context id kept in the tag.
                return targetCharacter.BoardObject.MoveByEffect(Effect.EffectData.ActualValue, Effect.EffectData.Location, Effect.EffectData.Tag);
            }
            return null;
        } 
    }
}

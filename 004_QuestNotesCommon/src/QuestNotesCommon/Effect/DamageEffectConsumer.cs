/*
 * Applies damage effects to a target character during action playback. The shared base applies the
 * change and refreshes the target's revision. When the effect's text is visible, it also writes a
 * log line and shows a number popup on the target's board object. Last, it registers a
 * status-change event for the actor. Four subclasses, one each for HP, SP, AP and Will, supply
 * only the log text and the damage step. The HP consumer also picks a hit sound from the element
 * or the damage type.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using Newtonsoft.Json;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// Subclasses provide two things: the log sentence, and the mutation of the target's damage
    /// counters.
    /// </summary>
    public abstract class DamageEffectConsumerBase<T> : EffectConsumerBase<T> where T : ElementalValueEffectBase
    {
        protected abstract string GetText(Character character, Character targetCharacterData);
        protected abstract void ApplyDamageEffect(Character actionOwner, Character targetCharacterData);

        /// <summary>
        /// The damage is applied and the revision refreshed before any text is built. This means
        /// the log and popup are shown after the target's numbers change. The method returns null
        /// rather than a Task.
        /// </summary>
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            ApplyDamageEffect(actionOwner, targetCharacter);
            targetCharacter.RefreshRevision();

            // Effects with hidden text still deal damage and still register the status-change
            // event. They only skip the log line, the popup and the flash.
            if (Effect.EffectData.IsVisibleEffectText)
            {
                var text = GetText(actionOwner, targetCharacter);

                ShowEffectMessage(text + "　　" + Effect.ToExpression(actionOwner));

                // A target with no board object on the scene gets the log line but no popup or
                // flash.
                var board = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);

                if (board != null)
                {
                    board.View.ShowNumericMessage(Effect.EffectData.ActualValue.ToString(), Effect.EffectData.ClientEffectType);
                    board.View.Flash(false);
                }
            }
            // Runs whether or not the text is visible, so every damage application is reported
            // against the actor's id.
            UserDataManager.ActionManager.StatusChangeEventInvoker.Register(actionOwner.Id, targetCharacter.BoardObject); 
            return null;
        }
    }

    [ConsumerType(typeof(DamageEffect))]
    public class DamageEffectConsumer : DamageEffectConsumerBase<DamageEffect>
    {
        protected override string GetText(Character character, Character targetCharacterData)
        {
            return string.Format("{0}に{1}のダメージ", targetCharacterData.Name, Effect.EffectData.ActualValue);
        }

        protected override void ApplyDamageEffect(Character character, Character targetCharacterData)
        {
            // Damage adds to DamageHP rather than overwriting it. Two hits of 5 and 3 leave
            // DamageHP raised by 8.
            targetCharacterData.DamageHP += Effect.EffectData.ActualValue;

            // Sound plays only when the config allows effect sounds and the effect's text is
            // visible. The damage has already been added by this point in either case.
            if (UserDataManager.ConfigData.IsAllowEffectSound && this.Effect.EffectData.IsVisibleEffectText)
            {
                // Zero damage plays the block sound and returns, so no element or damage-type
                // sound follows.
                if (Effect.EffectData.ActualValue == 0)
                {
                    UserDataManager.SoundManager.PlaySystemSound("Sound/block.mp3", 1);
                    return;
                }

                var damageType = Effect.DamageType;
                var elementType = Effect.ElementType;
                // With an actor, an Inherit element and a None damage type are each taken from the
                // actor's revision data. Without an actor, Inherit and None stay as they are.
                if (character != null)
                {
                    if (Effect.ElementType == ElementType.Inherit)
                    {
                        elementType = character.RevisionData.ElementType;
                    }
                    if (damageType == DamageType.None)
                    {
                        damageType = character.RevisionData.DamageType;
                    }
                }
                PlayeSoundEffect(elementType, damageType);
            }
        }

        /// <summary>
        /// The element takes priority over the damage type. For example, Fire with Cut plays the
        /// fire sound. When the element is None or Inherit, the damage type decides: Blow, Cut or
        /// Sting. Any value not listed keeps the default hit sound.
        /// </summary>
        private void PlayeSoundEffect(ElementType elementType, DamageType damageType)
        {
            var soundPath = "Sound/hit.mp3";

            if (elementType != ElementType.None && elementType != ElementType.Inherit)
            {
                switch (elementType)
                {
                    case ElementType.Fire:
                        soundPath = "Sound/fire.mp3";
                        break;
                    case ElementType.Water:
                        soundPath = "Sound/water.mp3";
                        break;
                    case ElementType.Wind:
                        soundPath = "Sound/wind.mp3";
                        break;
                    case ElementType.Earth:
                        soundPath = "Sound/earth.mp3";
                        break;
                    case ElementType.Light:
                        soundPath = "Sound/light.mp3";
                        break;
                    case ElementType.Dark:
                        soundPath = "Sound/dark.mp3";
                        break;
                }
            }
            else
            {
                switch (damageType)
                {
                    case DamageType.Blow:
                        soundPath = "Sound/hit.mp3";
                        break;
                    case DamageType.Cut:
                        soundPath = "Sound/cut.mp3";
                        break;
                    case DamageType.Sting:
                        soundPath = "Sound/sting.mp3";
                        break;
                }
            }

            UserDataManager.SoundManager.PlaySystemSound(soundPath, 1);
        }
    }

    [ConsumerType(typeof(DamageSpEffect))]
    public class DamageSpEffectConsumer : DamageEffectConsumerBase<DamageSpEffect>
    {
        protected override string GetText(Character character, Character targetCharacterData)
        {
            return string.Format("{0}は{1}のSPを失った", targetCharacterData.Name, Effect.EffectData.ActualValue);
        }

        protected override void ApplyDamageEffect(Character character, Character targetCharacterData)
        {
            targetCharacterData.DamageSP += Effect.EffectData.ActualValue;
        }
    }

    [ConsumerType(typeof(DamageApEffect))]
    public class DamageApEffectConsumer : DamageEffectConsumerBase<DamageApEffect>
    {
        protected override string GetText(Character character, Character targetCharacterData)
        {
            return string.Format("{0}は{1}のAPを失った", targetCharacterData.Name, Effect.EffectData.ActualValue);
        }

        protected override void ApplyDamageEffect(Character character, Character targetCharacterData)
        {
            targetCharacterData.DamageAP += Effect.EffectData.ActualValue;
        }
    }

    [ConsumerType(typeof(DamageWillEffect))]
    public class DamageWillEffectConsumer : DamageEffectConsumerBase<DamageWillEffect>
    {
        protected override string GetText(Character character, Character targetCharacterData)
        {
            return string.Format("{0}は{1}のWillを失った", targetCharacterData.Name, Effect.EffectData.ActualValue);
        }

        protected override void ApplyDamageEffect(Character character, Character targetCharacterData)
        {
            //特技で失ったWillが、ターン経過でHPペナルティを受けるのは不自然
            targetCharacterData.DamageWill += Effect.EffectData.ActualValue;
            // The Will lost is also taken off UsedWill, floored at 0. For example, UsedWill 3 with
            // 5 Will lost goes to -2 and is then clamped to 0.
            targetCharacterData.UsedWill -= Effect.EffectData.ActualValue;
            if (targetCharacterData.UsedWill < 0)
            {
                targetCharacterData.UsedWill = 0;
            }
        }
    }
}

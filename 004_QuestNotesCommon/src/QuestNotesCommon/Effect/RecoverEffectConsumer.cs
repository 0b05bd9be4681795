/*
 * Applies and shows recovery effects. The base ShowEffect calls the subclass's ApplyRecoverEffect,
 * which lowers the matching damage counter by ActualValue without going below zero, then refreshes
 * the target's revision. When the effect text is visible it plays a sound if the config allows,
 * shows the message, has an ally say an assisted phrase, and shows a numeric popup and flash on
 * the target's board object. A status change notice is registered whether or not the text is
 * visible.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    public abstract class RecoverEffectConsumerBase<T> : EffectConsumerBase<T>
        where T : ElementalValueEffectBase
    {
        /// <summary>
        /// Builds the message text from the target's name and ActualValue.
        /// </summary>
        protected abstract string GetText(Character actionOwner, Character targetCharacterData);

        protected abstract void ApplyRecoverEffect(Character actionOwner, Character targetCharacterData);

        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {


            //ダメージを確定した状態に戻します

            this.ApplyRecoverEffect(actionOwner, targetCharacter);
            // Refreshed after the damage counter changes, so derived values match before anything
            // is displayed.
            targetCharacter.RefreshRevision();


            //キャラクターステータスを隠す場合は表示を行わない。
            if (this.Effect.EffectData.IsVisibleEffectText)
            {
                //SE再生
                if (UserDataManager.ConfigData.IsAllowEffectSound)
                {
                    UserDataManager.SoundManager.PlaySystemSound("Sound/recover.mp3");
                }

                //回復を表示
                ShowEffectMessage(GetText(actionOwner, targetCharacter) + "\u3000\u3000" + this.Effect.ToExpression(actionOwner));
                // With no board object for the target, the message is still shown but there is no
                // popup or flash.
                var boardObject = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);
                if (boardObject != null)
                {
                    //回復対象が、回復者と同じパーティで、さらに回復者と回復対象が別ならば、テンプレ[全体回復されます]
                    if (actionOwner.IsSamePartyWith(targetCharacter.Id) && (actionOwner.Id != targetCharacter.Id))
                    {
                        targetCharacter.TalkPhrase(PhraseType.Assisted, false);
                    }

                    boardObject.View.ShowNumericMessage(
                        this.Effect.EffectData.ActualValue.ToString(),
                        this.Effect.EffectData.ClientEffectType);
                    boardObject.View.Flash();
                }
            }
            //状態の変化を全キャラクターに通知
            UserDataManager.ActionManager.StatusChangeEventInvoker.Register(actionOwner.Id, targetCharacter.BoardObject);




            // Returns null rather than a task, as ReduceDamageEffectConsumer does.
            return null;
        }
    }

    /// <summary>
    /// HP回復
    /// </summary>
    [ConsumerType(typeof(RecoverEffect))]
    public class RecoverEffectConsumer : RecoverEffectConsumerBase<RecoverEffect>
    {
        protected override string GetText(Character actionOwner, Character targetCharacterData)
        {
            return string.Format("{0}は{1}回復した", targetCharacterData.Name, this.Effect.EffectData.ActualValue);
        }

        protected override void ApplyRecoverEffect(Character actionOwner, Character targetCharacterData)
        {

            // Clamped at zero: DamageHP 5 healed by 8 becomes 0, while DamageHP 10 healed by 8
            // becomes 2.
            if (targetCharacterData.DamageHP < this.Effect.EffectData.ActualValue)
            {

                targetCharacterData.DamageHP = 0;
            }
            else
            {
                targetCharacterData.DamageHP -= this.Effect.EffectData.ActualValue;
            }
        }
    }


    /// <summary>
    /// SP回復
    /// </summary>
    [ConsumerType(typeof(RecoverSpEffect))]
    public class RecoverSpEffectConsumer : RecoverEffectConsumerBase<RecoverSpEffect>
    {
        protected override string GetText(Character actionOwner, Character targetCharacterData)
        {
            return string.Format("{0}は{1}のSPを回復した", targetCharacterData.Name, this.Effect.EffectData.ActualValue);
        }

        protected override void ApplyRecoverEffect(Character actionOwner, Character targetCharacterData)
        {

            // Same clamp as HP, applied to DamageSP.
            if (targetCharacterData.DamageSP < this.Effect.EffectData.ActualValue)
            {

                targetCharacterData.DamageSP = 0;
            }
            else
            {
                targetCharacterData.DamageSP -= this.Effect.EffectData.ActualValue;
            }
        }
    }

    /// <summary>
    /// AP回復
    /// </summary>
    [ConsumerType(typeof(RecoverApEffect))]
    public class RecoverApEffectConsumer : RecoverEffectConsumerBase<RecoverApEffect>
    {
        protected override string GetText(Character actionOwner, Character targetCharacterData)
        {
            return string.Format("{0}は{1}のAPを回復した", targetCharacterData.Name, this.Effect.EffectData.ActualValue);
        }

        protected override void ApplyRecoverEffect(Character actionOwner, Character targetCharacterData)
        {

            // Same clamp as HP, applied to DamageAP.
            if (targetCharacterData.DamageAP < this.Effect.EffectData.ActualValue)
            {

                targetCharacterData.DamageAP = 0;
            }
            else
            {
                targetCharacterData.DamageAP -= this.Effect.EffectData.ActualValue;
            }
        }
    }


    /// <summary>
    /// Will回復
    /// </summary>
    [ConsumerType(typeof(RecoverWillEffect))]
    public class RecoverWillEffectConsumer : RecoverEffectConsumerBase<RecoverWillEffect>
    {
        protected override string GetText(Character actionOwner, Character targetCharacterData)
        {
            return string.Format("{0}は{1}のWillを回復した", targetCharacterData.Name, this.Effect.EffectData.ActualValue);
        }

        protected override void ApplyRecoverEffect(Character actionOwner, Character targetCharacterData)
        {
            // Will lowers both DamageWill and UsedWill, each clamped separately. For example,
            // DamageWill 3 and UsedWill 1 healed by 2 become 1 and 0.
            if (targetCharacterData.DamageWill < this.Effect.EffectData.ActualValue)
            {

                targetCharacterData.DamageWill = 0;
            }
            else
            {
                targetCharacterData.DamageWill -= this.Effect.EffectData.ActualValue;
            }

            //判定残を減らします
            if (targetCharacterData.UsedWill < this.Effect.EffectData.ActualValue)
            {

                targetCharacterData.UsedWill = 0;
            }
            else
            {
                targetCharacterData.UsedWill -= this.Effect.EffectData.ActualValue;
            }


        }
    }
}

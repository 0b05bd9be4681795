/*
 * Shared base for reactions that contest an incoming action's hit roll, together with the matching
 * log and board display. Run records the first three hit dice and the reaction's value, then
 * grades the reaction as Critical, Hit or Miss against the action's hit value. Apply, for a
 * successful reaction with a positive value, lets the subclass's ApplyEffect act on the action's
 * effects, and downgrades the result to Miss if none were changed. The consumer base plays a sound
 * and prints a message chosen by the final HitResult; subclasses supply the type name and the
 * floating board text.
 */
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.View;

namespace QuestNotesCommon.Effect
{
    public abstract class CheckReactionEffectBase : ElementalValueEffectBase, IReactionEffect
    {
        protected abstract bool ApplyEffect(EffectData effectData);

        /// <summary>
        /// Grading happens only when the action hit and this reaction did not fumble; otherwise
        /// HitResult keeps its prior value. A critical reaction always succeeds. A critical action
        /// is never beaten by a non-critical reaction. Otherwise the reaction succeeds when the
        /// action's HitValue is at most ActualValue: ActualValue 10 against HitValue 9 gives Hit,
        /// against 11 gives Miss.
        /// </summary>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            EffectData.HitDices = currentData.HitDices.Take(3).ToList();
            EffectData.ActualValue = GetEffectValue(currentData, actionData, false);

            if (actionData.HitResult.IsHit() &&
                currentData.HitResult != HitResult.Fumble)
            {
                if (currentData.HitResult == HitResult.Critical)
                {
                    EffectData.HitResult = HitResult.Critical;
                }
                else if (actionData.HitResult != HitResult.Critical &&
                    actionData.HitValue <= EffectData.ActualValue)
                {
                    EffectData.HitResult = HitResult.Hit;
                }
                else
                {
                    EffectData.HitResult = HitResult.Miss;
                }
            }
        }

        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Reaction;
            }
        }

        /// <summary>
        /// Always returns false; the outcome is left in EffectData.HitResult, which ShowEffect
        /// reads.
        /// </summary>
        public bool Apply(IActionData currentData, IActionData action)
        {
            if (EffectData.HitResult.IsHit() &&
                EffectData.ActualValue > 0)
            {
                // count is how many effects ApplyEffect reported as changed; zero means the
                // reaction had nothing to act on.
                var count = EffectUtility.RecurrenceChangeWithCount(action.EffectList, ApplyEffect);

                if (count == 0)
                {
                    EffectData.HitResult = HitResult.Miss;
                }
            }

            return false;
        }
    }

    public abstract class CheckReactionEffectConsumerBase<T> : EffectConsumerBase<T> where T : EffectBase
    {
        protected abstract string GetTypeName();
        protected abstract string GetBoardObjectText();

        /// <summary>
        /// Critical plays one sound and shows no board text. Hit plays another sound and shows the
        /// subclass text in grey. Anything else, None included, is reported as a failure with a
        /// grey "Miss". Sounds play only when the config allows effect sounds, and the returned
        /// task is null.
        /// </summary>
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            if (Effect.EffectData.HitResult == HitResult.Critical)
            {
                if (UserDataManager.ConfigData.IsAllowEffectSound)
                {
                    UserDataManager.SoundManager.PlaySystemSound("Sound/dodge.mp3");
                }
                ShowEffectMessage(string.Format("{0}はクリティカルで{1}した。{2}", targetCharacter.Name, GetTypeName(), Effect.ToExpression(actionOwner)));
            }

            else if (Effect.EffectData.HitResult == HitResult.Hit)
            {
                // 回避出来たら効果音
                if (UserDataManager.ConfigData.IsAllowEffectSound)
                {
                    UserDataManager.SoundManager.PlaySystemSound("Sound/miss.mp3");
                }

                ShowEffectMessage(string.Format("{0}は{1}した。{2}{3}", targetCharacter.Name, GetTypeName(), TextUtility.GetHitResultText(Effect.EffectData), Effect.ToExpression(actionOwner)));

                var boardObject = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);
                if (boardObject != null)
                {
                    boardObject.View.ShowText(GetBoardObjectText(), new Color(133, 133, 133, 255));
                }
            }
            else
            {
                ShowEffectMessage(string.Format("{0}は{1}に失敗した。{2}{3}", targetCharacter.Name, GetTypeName(), TextUtility.GetHitResultText(Effect.EffectData), Effect.ToExpression(actionOwner)));

                var boardObject = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);
                if (boardObject != null)
                {
                    boardObject.View.ShowText("Miss", new Color(133, 133, 133, 255));
                }
            }
            return null;
        }
    }
}

/*
 * Gathers the reaction effects that a target's passive trigger effects produce when one action's
 * effects land. GetEffects first yields effects triggered by the particular incoming effect,
 * matched by EffectTypeReactionTrigger. Then, only on the first call for that character, it yields
 * effects triggered by the action itself, matched by ActionTypeReactionTrigger.
 * _effectedCharacters keeps that per-character state for the life of the instance, which is built
 * around a single action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action.Retriever
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// 反作用を付与する効果を取得するクラスです。
    /// </summary>
    public class ReactionEffectRetriever : EffectRetrieverBase
    {
        /// <summary>
        /// 効果が対象になっているキャラクター一覧です。
        /// </summary>
        private readonly HashSet<Character> _effectedCharacters;

        /// <summary>
        /// The action whose effects are being resolved; it becomes TargetActionData in each trigger
        /// context and gives the target and location for action-triggered results.
        /// </summary>
        private readonly ActionDataBase _actionData;

        /// <summary>
        /// このクラスのインスタンスを初期化します。
        /// </summary>
        public ReactionEffectRetriever(ActionDataBase actionData)
        {
            _actionData = actionData;
            _effectedCharacters = new HashSet<Character>();
        }

        private IEnumerable<EffectData> GetEffectTriggeredEffect(EffectData targetEffect, Character character)
        {
            var effectDatas = new List<EffectData>();

            //効果タイプに対する反作用
            var triggerContext = new TriggerContext(character) {TargetActionData = _actionData};
            // The callback returns false for passive effects whose trigger is not an effect-type
            // reaction, and true for those it checked, whether or not they matched.
            character.GetPassiveEffects().RecurrenceTriggeredAction<TriggerEffect>((effectData, effect) =>
            {
                var effectTypeTypeAction = effect.Trigger as EffectTypeReactionTrigger;
                if (effectTypeTypeAction == null)
                {
                    return false;
                }

                if (effectTypeTypeAction.IsMatch(targetEffect, null))
                {
                    // Results are aimed at the incoming effect's target and location, not the
                    // action's.
                    var resultEffect = CreateResultEffect(effect.EffectData, targetEffect.TargetCharacterId, targetEffect.Location);
                    effectDatas.AddRange(resultEffect);
                }
                return true;
            }, triggerContext);
            return effectDatas;
        }

        /// <summary>
        /// Effect
        /// </summary>
        public IEnumerable<EffectData> GetEffects(EffectData item, Character targetCharacter)
        {
            // A knocked-out target yields nothing and is not added to _effectedCharacters.
            if (targetCharacter.IsKnockedOut())
            {
                yield break;
            }
            //効果に対する反作用
            var effectTriggeredEffects = GetEffectTriggeredEffect(item, targetCharacter);
            foreach (var effectTriggeredEffect in effectTriggeredEffects)
            {
                yield return effectTriggeredEffect;
            }
            // Example: an action that hits one character with two effects yields effect-triggered
            // reactions for both effects, but action-triggered reactions only once, on the first.
            // Because this is an iterator, the character is recorded only when the caller
            // enumerates this far.
            if (_effectedCharacters.Contains(targetCharacter))
            {
                //前の効果ですでに計算ずみ
                yield break;
            }

            _effectedCharacters.Add(targetCharacter);
            //アクションに対する反作用
            var actionTriggeredEffects = GetActionTriggeredEffect(targetCharacter);
            foreach (var actionTriggeredEffect in actionTriggeredEffects)
            {
                yield return actionTriggeredEffect;
            }
        }

        /// <summary>
        /// 適用対象実行イベントを取得します。
        /// </summary>
        /// <param name="character">対象キャラクター</param>
        private IEnumerable<EffectData> GetActionTriggeredEffect(Character character)
        {
            var context = new TriggerContext(character) {TargetActionData = _actionData};
            var effectDatas = new List<EffectData>();
            character.GetPassiveEffects().RecurrenceTriggeredAction<TriggerEffect>((effectData, effect) =>
            {
                var actionTypeTypeAction = effect.Trigger as ActionTypeReactionTrigger;
                if (actionTypeTypeAction == null)
                {
                    return false;
                }

                // Matching uses the trigger context rather than a specific effect, and results are
                // aimed at the action's target and location.
                if (actionTypeTypeAction.IsTriggered(context))
                {
                    var resultEffect = CreateResultEffect(effect.EffectData, _actionData.TargetCharacterId, _actionData.Location);
                    effectDatas.AddRange(resultEffect);
                }
                return true;
            }, context);
            return effectDatas;
        }
    }
}

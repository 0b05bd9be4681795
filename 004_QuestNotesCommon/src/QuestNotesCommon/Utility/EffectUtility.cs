/*
 * Builds effect objects from effect data and walks trees of effect data, where each node's
 * ChainedEffect holds its children, to apply support bonuses and to search, count and classify
 * effects. GetEffect maps a node's ClientEffectType to a new effect object. Support bonuses are
 * applied in two passes: RecurrenceTriggeredAction gathers the support effects reachable through
 * fired triggers, then RecurrenceChange visits every node and adds the matching totals.
 * ApplyTolerant scales a value by resistances, and HasBoardEffectForOperatingCharacter compares
 * effects against the character the user is operating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;

namespace QuestNotesCommon.Utility
{
    public static class EffectUtility
    {
        /// <summary>
        /// Each call creates a fresh effect object that wraps the given data, so state set on one
        /// returned object is not seen by the next call. Types are tested in order, and any
        /// ClientEffectType not matched below yields a StatusEffect.
        /// </summary>
        public static EffectBase GetEffect(EffectData effectData)
        {

            if (effectData.ClientEffectType == EffectType.Recover)
                return new RecoverEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.RecoverAP)
                return new RecoverApEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.RecoverSP)
                return new RecoverSpEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.RecoverWill)
                return new RecoverWillEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Damage)
                return new DamageEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.DamageAP)
                return new DamageApEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.DamageSP)
                return new DamageSpEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.DamageWill)
                return new DamageWillEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.ClearCondition)
                return new ClearConditionEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.GetCondition)
                return new GetConditionEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Move)
                return new MoveEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Hitch)
                return new HitchEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Knockback)
                return new KnockbackEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Event)
                return new EventEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Action)
                return new ActionEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Dodge)
                return new DodgeEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.ReduceDamage)
                return new ReduceDamageEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Replace)
                return new ReplaceEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Resist)
                return new ResistEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Check)
                return new CheckEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Trigger)
                return new TriggerEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Round)
                return new RoundEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Target)
                return new TargetEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Support)
                return new SupportEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.GetDrop)
                return new GetDropEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Material)
                return new MaterialEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Recipe)
                return new RecipeEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Interrupt)
                return new InterruptEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.StatusChangeType)
                return new StatusChangeTypeEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.TolerantStatusChangeType)
                return new TolerantStatusChangeTypeEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.GetSkill)
                return new GetSkillEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.ActionDetect)
                return new ActionDetectEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Dice)
                return new DiceEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Deny)
                return new DenyEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.StatusCondition)
                return new StatusConditionEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.ActionSupport)
                return new ActionSupportEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.Count)
                return new CountEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.ChangeEffect)
                return new ChangeEffectEffect { EffectData = effectData };
            if (effectData.ClientEffectType == EffectType.UseWill)
                return new UseWillEffect { EffectData = effectData };
            return new StatusEffect { EffectData = effectData };
        }


        public static void Inflate(this IEnumerable<EffectData> effectDatas)
        {
            effectDatas.Flaten(p => p.ChainedEffect).Select(p => p.GetEffect()).ToList();
        }

        /// <summary>
        /// Adds each merged total whose Index equals this node's Index to SupportValue and
        /// SupportValueDice. The values are added to what is already there, so applying the same
        /// totals twice counts them twice. Example: a merged entry with Index 2, ValueInt 3 and
        /// ValueDiceInt 1, on a node with IsSupportReversed set, lowers SupportValue by 3 and
        /// SupportValueDice by 1.
        /// </summary>
        private static void ApplySupportEffect(EffectData effectData, IEnumerable<EffectData> supportEffects)
        {
            //対象がサポートでTriggerがnullだったらスルー
            if (effectData.ClientEffectType == EffectType.Support && ((effectData.GetEffect()) as SupportEffect).Trigger == null)
                return;

            //totalを計算する
            foreach (EffectData supportEffect in supportEffects)
            {
                if (effectData.Index == supportEffect.Index)
                {
                    int sign = effectData.IsSupportReversed ? -1 : 1;
                    effectData.SupportValue += supportEffect.ValueInt * sign;
                    effectData.SupportValueDice += supportEffect.ValueDiceInt * sign;
                }
            }
            //条件効果のルールを変更する
            if (effectData.ClientEffectType == EffectType.GetCondition)
            {
                // A GetCondition node carries a condition with its own effect list. That condition
                // is reset first, and then every node in its list, chained ones included, receives
                // the same totals through recursion.
                GetConditionEffect getConditionEffect = (GetConditionEffect)effectData.GetEffect();
                getConditionEffect.Condition.Reset();
                EffectUtility.RecurrenceChange(getConditionEffect.Condition.EffectList, (conditionEffect) =>
                {
                    EffectUtility.ApplySupportEffect(conditionEffect, supportEffects);
                });
            }

        }

        /// <summary>
        /// Collects the support effects that are active for this character and action data, sums
        /// them per Index, and adds the sums to every node of effects. The TriggerContext carries
        /// the character and both action data, so trigger nodes along the way can decide whether
        /// their branch applies.
        /// </summary>
        public static void ApplySupportEffect(IEnumerable<EffectData> effects, Character character, IActionData actionData = null, IActionData targetActionData = null)
        {
            List<SupportEffect> supportEffects = new List<SupportEffect>();
            var triggerContext = new TriggerContext(character){TargetActionData=targetActionData,ActionData=actionData};
            // Only support effects reached through fired triggers are seen here. A support with
            // Index 0, or one with its own Trigger, is left out of the totals.
            EffectUtility.RecurrenceTriggeredAction<SupportEffect>(effects,
               (supportEffectData, supportEffect) =>
               {
                   //flatに格納しておく
                   if (supportEffect.EffectData.Index != 0 && supportEffect.Trigger == null)
                       supportEffects.Add(supportEffect);
               }, triggerContext);

            //同インデックスの物を足し算しておく
            var merged = supportEffects.GroupBy(p => p.EffectData.Index).Select(p=>new EffectData { ValueInt = p.Sum(p2=>p2.ValueInt),ValueDiceInt = p.Sum(p2=>p2.ValueDiceInt) ,Index=p.Key});

            //対象の効果にサポート効果適用
            EffectUtility.RecurrenceChange(effects, (effectData) =>
            {
                // merged is a deferred query, so it runs again each time a node enumerates it.
                // Because supportEffects no longer changes, every node sees the same totals.
                // Example: supports with Index 3 and ValueInt 2 and 1 become a single entry with
                // Index 3 and ValueInt 3.
                EffectUtility.ApplySupportEffect(effectData, merged);
            });
        }
        /// <summary>
        /// effects内を全探索して命中するか判定
        /// </summary>
        /// <param name="effects"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static bool RecurrenceCheck(this IEnumerable<EffectData> effects, Predicate<EffectData> predicate)
        {
            // Pre-order depth-first search: each node is tested before its chained children, and
            // the walk stops at the first match. An empty sequence returns false.
            foreach (EffectData effect in effects)
            {
                if (predicate.Invoke(effect))
                    return true;
                if (RecurrenceCheck(effect.ChainedEffect, predicate))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// トリガー判定したアクションを行う
        /// </summary>
        /// <param name="effects"></param>
        /// <param name="action"></param>
        public static void RecurrenceTriggeredAction<T>(IEnumerable<EffectData> effects, Action<EffectData, T> action, TriggerContext context) where T : class,IEffect
        {
            // The wrapper always returns false, so a match never stops the walk, and a matching
            // node that is also a TriggerEffect still has its branch examined.
            Func<EffectData, T, bool> innerAction =(effect, t) =>
                {
                    action.Invoke(effect, t);
                    return false;
                };
            RecurrenceTriggeredAction(effects, innerAction, context);
        }

        /// <summary>
        /// トリガー判定したアクションを行う
        /// </summary>
        /// <param name="effects"></param>
        /// <param name="action">trueを返した場合は子要素は添わない。</param>
        public static void RecurrenceTriggeredAction<T>(this IEnumerable<EffectData> effects, Func<EffectData, T, bool> action, TriggerContext context) where T:class,IEffect
        {
            // Only TriggerEffect nodes are descended into, and only when their trigger fires; the
            // ChainedEffect of any other node is not visited. A node that is a T, and for which
            // the action returns true, is skipped completely.
            foreach (EffectData effect in effects)
            {
                var e = effect.GetEffect();
                //対象だった場合はtrueで終了
                if (e is T && action.Invoke(effect, e as T))
                    continue;

                if (e is TriggerEffect)
                {
                    // The shared context is pointed at this trigger node before IsTriggered reads
                    // it. It is not restored after the recursion, so it keeps the last trigger
                    // node examined.
                    context.EffectData = effect;
                    TriggerEffect triggerEffect = (e as TriggerEffect);
                    var trigger = triggerEffect.Trigger;
                    if (trigger != null && trigger.IsTriggered(context))
                        EffectUtility.RecurrenceTriggeredAction(effect.ChainedEffect, action, context);
                }
            }

        }

        /// <summary>
        /// 内部効果要素木に対してActionを実行する
        /// </summary>
        /// <param name="effects"></param>
        /// <param name="action"></param>
        public static void RecurrenceChange(this IEnumerable<EffectData> effects, System.Action<EffectData> action)
        {
            foreach (EffectData effect in effects)
            {
                // Pre-order: each parent is visited before its chained children. Every node is
                // reached regardless of triggers, unlike RecurrenceTriggeredAction.
                action(effect);
                RecurrenceChange(effect.ChainedEffect, action);
            }
        }

        /// <summary>
        /// 内部効果要素木に対してActionを実行、合致した要素数を返す
        /// </summary>
        /// <param name="effects"></param>
        /// <param name="predicate"></param>
        public static int RecurrenceChangeWithCount(IEnumerable<EffectData> effects,  System.Predicate<EffectData> predicate)
        {
            int count=0;
            foreach (EffectData effect in effects)
            {
                // Unlike RecurrenceCheck, this never stops early: the predicate runs on every
                // node, and the matches at all depths are summed.
                if (predicate(effect))
                    count++;
                count += RecurrenceChangeWithCount(effect.ChainedEffect, predicate);
            }
            return count;
        }
        /// <summary>
        /// 移動効果(効果要素なし)判定
        /// </summary>
        /// <param name="effectableData"></param>
        /// <returns></returns>
        public static bool IsOnlyMoveEffet(this IEffectableData effectableData)
        {
            // True when every node in the flattened tree is either a process effect according to
            // IsProcessEffect or a Move; any other type makes it false. An empty effect list
            // yields true.
            return !effectableData.EffectList.Flaten(p => p.ChainedEffect).Any(p => ((p.ClientEffectType.IsProcessEffect()) ? false : p.ClientEffectType != EffectType.Move));
        }

        /// <summary>
        /// 属性のトレランスによって値を修正する
        /// </summary>
        /// <param name="value"></param>
        /// <param name="tolerants"></param>
        /// <returns></returns>
        public static int ApplyTolerant(int value, IEnumerable<TolerantData> tolerants)
        {
            // k counts Weak entries minus Resist entries. Each step moves the value by a third of
            // itself, and integer division rounds that third toward zero.
            int k = 0;
            foreach(TolerantData t in tolerants)
            {
                //吸収か無効の時はそこで判定終了
                if (t.TolerantType == TolerantType.Absorb)
                    return -value;
                // The first Absorb or Deny in the sequence decides the result at once, whatever
                // Resist or Weak entries came before it.
                if (t.TolerantType == TolerantType.Deny)
                    return 0;
                if (t.TolerantType == TolerantType.Resist)
                    k--;
                if (t.TolerantType == TolerantType.Weak)
                    k++;
            }

            // Example: value 10 with one Resist gives k = -1, so the result is 10 + 3 * -1 = 7.
            // With two Weak the result is 10 + 6 = 16. A value of 2 stays unchanged because 2 / 3
            // is 0, and empty tolerants leave any value as it is.
            int replacedValue = (value / 3) * k;
            return value + replacedValue;
        }

        /// <summary>
        /// ボード上に自キャラ以外に影響が及ばないかの判定
        /// </summary>
        /// <param name="effectableDatas"></param>
        /// <param name="characterId"></param>
        /// <returns></returns>
        public static bool HasBoardEffectForOperatingCharacter(IEnumerable<EffectData> effectableDatas, string characterId)
        {
            // Returns true only when no effect matches a case below, so an empty sequence gives
            // true. The operating character's id is read again for each effect. The Event and Move
            // cases compare the characterId argument with that id, while the Knockback and Hitch
            // cases compare each effect's TargetCharacterId.
            return (!effectableDatas.Any((p) => 
                {
                    //他キャラへのイベント効果
                    var operatingCharacterId = UserDataManager.OperateContext.GetCharacter().Id;
                    if(p.ClientEffectType == EffectType.Event)
                    {
                        if (characterId == operatingCharacterId)
                            return true;
                    }

                    //他キャラへの移動効果
                    if (p.ClientEffectType == EffectType.Move)
                    {
                        if (characterId == operatingCharacterId)
                            return true;
                    }

                    //他キャラへの強制移動効果
                    if (p.ClientEffectType == EffectType.Knockback
                        || p.ClientEffectType == EffectType.Hitch)
                    {

                        if (p.TargetCharacterId == operatingCharacterId)
                            return true;
                    }
                   

                    return false;
                }));
        }
    }
}

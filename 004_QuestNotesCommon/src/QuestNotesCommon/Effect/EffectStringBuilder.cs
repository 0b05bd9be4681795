/*
 * Turns a list of effect data into descriptive text. At the root call, the list is cloned and
 * support effects are applied to the copy. Fixed-value status effects on the same status are
 * merged. Status effects with no value are dropped. Each remaining visible effect then writes its
 * own phrase, followed by its chained effects through a recursive non-root call. The TimingType
 * property decides which cost-like statuses are hidden at the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Effect
{
    public class EffectStringBuilder
    {
        /// <summary>
        /// 行動種類を取得、設定します。
        /// </summary>
        public QuestNotesCommon.Enums.SkillTimingType TimingType { get; set; }

        /// <summary>
        /// While a skill timing is set, cost and usage statuses (SP, AP, Will, Weight, Hit, Range,
        /// MinRange, Speed) are left out of the text. With no timing set, every status is shown.
        /// </summary>
        private bool IsRequireShowText(QuestNotesCommon.Enums.Statuses status)
        {
            if (TimingType != QuestNotesCommon.Enums.SkillTimingType.None)
            {
                switch (status)
                {
                    case QuestNotesCommon.Enums.Statuses.SP:
                    case QuestNotesCommon.Enums.Statuses.AP:
                    case QuestNotesCommon.Enums.Statuses.Will:
                    case QuestNotesCommon.Enums.Statuses.Weight:
                    case QuestNotesCommon.Enums.Statuses.Hit:
                    case QuestNotesCommon.Enums.Statuses.Range:
                    case QuestNotesCommon.Enums.Statuses.MinRange:
                    case QuestNotesCommon.Enums.Statuses.Speed:
                        return false;
                }
            }
            return true;
        }

        public string GetEffectText(IEnumerable<EffectData> effectList, bool isRoot = true)
        {
            // Only the root clones the list before applying support effects, so the caller's data
            // is not changed. Chained calls work on lists that are already part of the clone.
            if (isRoot)
            {
                effectList = ((IEnumerable<EffectData>)effectList).CloneList();
                EffectUtility.ApplySupportEffect(effectList, null);
            }

            var effects = effectList.Select(p => p.GetEffect()).ToList();
            MergeEffect(effects);

            // Runs after merging, so a status left with no value after merging is also removed.
            foreach (var effect in effects.OfType<StatusEffect>().Where(p => !p.HasValue()).ToList())
            {
                effects.Remove(effect);
            }

            string text = "";
            if (effects.Count != 0)
            {
                // The last visible effect in list order gets the sentence-ending form. The loop
                // below groups effects by actual type, keeping the order in which each type first
                // appears. For example, [StatusA, Damage, StatusB] is written StatusA, StatusB,
                // Damage.
                var lastEffect = effects.Where(p => !IsTextInvisible(isRoot, p)).LastOrDefault();

                foreach (var effect in effects.GroupBy(p => p.GetActualType()).SelectMany(p => p))
                {
                    if (IsTextInvisible(isRoot, effect))
                    {
                        continue;
                    }

                    bool isContinue = !(object.ReferenceEquals(effect, lastEffect));
                    // A status with a variable value always ends its sentence, even in the middle
                    // of the text.
                    if (IsForceSeparate(effect))
                    {
                        isContinue = false;
                    }
                    text += effect.ToString(isContinue);

                    // Chained effects are written after the parent's joining phrase with isRoot
                    // false. Cost statuses hidden at the root are therefore shown inside chains.
                    if (effect.EffectData.ChainedEffect.Count != 0)
                    {
                        text += effect.GetChainedText();
                        text += GetEffectText(effect.EffectData.ChainedEffect, false);
                    }
                }
            }

            return text;
        }

        private bool IsForceSeparate(EffectBase effect)
        {
            return effect is StatusEffect && ((StatusEffect)effect).HasVariableValue();
        }

        /// <summary>
        /// Adds each fixed-value status effect into another fixed-value one on the same status,
        /// then removes it. For example, +1 and +2 to the same status become one +3. Looping over a
        /// copy keeps removal from breaking the loop.
        /// </summary>
        private void MergeEffect(List<EffectBase> effects)
        {
            foreach (var item in effects.ToList())
            {
                if (item is StatusEffect)
                {
                    var status = (StatusEffect)item;
                    if (status.HasVariableValue() == false)
                    {
                        var targetEffect = effects.Where(p => p != item).OfType<StatusEffect>().Where(p => !p.HasVariableValue()).Where(p => p.DependencyStatus == item.EffectData.DependencyStatus).FirstOrDefault();
                        if (targetEffect != null)
                        {
                            var dice = status.ValueDiceInt;
                            var value = status.ValueInt;
                            targetEffect.ValueInt += value;
                            targetEffect.ValueDiceInt += dice;
                            targetEffect.EffectData.SupportValue += status.EffectData.SupportValue;
                            targetEffect.EffectData.SupportValueDice += status.EffectData.SupportValueDice;

                            effects.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Statuses are hidden only at the root, and only by IsRequireShowText. A support effect
        /// with no trigger is hidden at every level.
        /// </summary>
        private bool IsTextInvisible(bool isRoot, EffectBase effect)
        {
            if (effect is StatusEffect)
            {
                var status = (StatusEffect)effect;
                if (isRoot && IsRequireShowText(status.DependencyStatus) == false)
                {
                    return true;
                }
            }

            if (effect is SupportEffect)
            {
                if (((SupportEffect)effect).Trigger == null)
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}

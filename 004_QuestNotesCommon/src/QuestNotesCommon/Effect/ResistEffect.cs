/*
 * A check reaction effect that resists another action's effects. Each resistable effect aimed at
 * the same character as this one is marked Resist and has its value halved. IsEffectable decides
 * whether the check is offered at all.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using System;
using System.Linq;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Effect
{
    [Header("抵抗")]
    [Description("抵抗判定を行います。")]
    public class ResistEffect : CheckReactionEffectBase
    {
        protected override bool ApplyEffect(EffectData effectData)
        {
            if (effectData.IsResistable && effectData.TargetCharacterId == EffectData.TargetCharacterId)
            {
                // Misses and fumbles count as handled but are left unchanged.
                if (effectData.HitResult == HitResult.Miss || effectData.HitResult == HitResult.Fumble)
                {
                    return true;
                }
                effectData.HitResult = HitResult.Resist;
                // Halving truncates toward zero, so 7 becomes 3 and -7 becomes -3.
                effectData.ActualValue = (int)(effectData.ActualValue / 2d);
                return true;
            }
            return false;
        }

        public override string ToString(bool isContinue)
        {
            var strText = GetStatusText();
            var strValue = GetValueString(true);
            var strContinue = "する。";
            if (isContinue)
            {
                strContinue = "し、";
            }
            return string.Format("{0}{1} で抵抗判定{2}", strText, strValue, strContinue);
        }

        public override string GetChainedText()
        {
            return "抵抗した場合、";
        }

        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            // When a target is given, it must be among the action's targeted ids. After that,
            // RecurrenceCheck over the action's effect list with the IsResistable predicate
            // decides availability.
            if (target != null && !targetAction.GetTargetedCharacterId().Contains(target.Id))
            {
                return false;
            }

            return targetAction.EffectList.RecurrenceCheck(p => p.IsResistable);
        }
    }
}

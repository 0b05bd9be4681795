/*
 * Performs a dodge check as a reaction. A hit that can be dodged and that targets the dodging
 * character is turned into a Miss, and a Fumble already rolled is left alone. The effect is
 * offered only when the reacting character is among the targets and some effect in the target
 * action can be dodged.
 */
using System;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Effect
{
    [Header("回避")]
    [Description("回避判定を行います。")]
    public class DodgeEffect : CheckReactionEffectBase
    {
        /// <summary>
        /// Returning true means the effect data is settled, either because it already fumbled or
        /// because it became a Miss. Effects that cannot be dodged, or that target another
        /// character, return false and are left unchanged.
        /// </summary>
        protected override bool ApplyEffect(EffectData effectData)
        {
            //ファンブルが謙虚してたらそっちの効果優先
            if (effectData.HitResult == HitResult.Fumble)
            {
                return true;
            }

            //回避可能で対象がこのキャラクター
            if (effectData.IsDodgeable && effectData.TargetCharacterId == EffectData.TargetCharacterId)
            {
                effectData.HitResult = HitResult.Miss;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The target check is skipped when target is null. In that case only the presence of a
        /// dodgeable effect, found through RecurrenceCheck, decides the result.
        /// </summary>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target != null)
            {
                var targets = targetAction.GetTargetedCharacterId();
                if (targets.Contains(target.Id) == false)
                {
                    return false;
                }
            }

            return EffectUtility.RecurrenceCheck(targetAction.EffectList, p => p.IsDodgeable);
        }

        public override string ToString(bool isContinue)
        {
            var status = GetStatusText();
            var value = GetValueString(true);
            var insert = "する。";
            if (isContinue)
            {
                insert = "し、";
            }

            // Produces status text, then value text, then "で回避判定", then the ending. The ending is
            // "する。", or "し、" when more text follows.
            return string.Format("{0}{1}で回避判定{2}", status, value, insert); 
        }

        public override string GetChainedText()
        {
            return "回避した場合、";
        }
    }
}

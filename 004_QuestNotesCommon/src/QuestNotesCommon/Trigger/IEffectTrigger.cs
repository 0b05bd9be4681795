/*
 * Trigger settings that test an effect: its EffectType, whether it can be dodged or resisted, and
 * a Statuses value compared to Value by an operator.
 */
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Target;
using QuestNotesCommon.Trigger.Effect;
using QuestNotesCommon.Variable;

namespace QuestNotesCommon.Trigger
{
    public interface IEffectTrigger
    {
        EffectType EffectType { get; set; }

        CanType IsDodgeable { get; set; }

        CanType IsResistable { get; set; }

        Statuses Status { get; set; }

        ComparisonOperator Operator { get; set; }

        string Value { get; set; }

        /// <summary>
        /// AdditionalEffectTrigger holds a further EffectTriggerBase, so conditions can be chained.
        /// </summary>
        EffectTriggerBase AdditionalEffectTrigger { get; set; }
    }
}

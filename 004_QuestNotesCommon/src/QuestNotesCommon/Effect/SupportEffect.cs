/*
 * An effect that boosts other effects of an action. When Run finds effects in the action's list
 * that match Trigger, it adds this effect's flat value and dice count to their SupportValue and
 * SupportValueDice. Trigger and ValueModifier travel together in EffectData's tag as a
 * SupportValueData object, and a bare EffectTrigger tag is still accepted on load. It implements
 * IRevisionEffect, but its SetRevision adds nothing.
 */
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Effect.ValueModifier;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// A tag payload that pairs the trigger with the value modifier, so both round-trip through one
    /// tag.
    /// </summary>
    [Bridge.ReflectableAttribute(Inherits = true)]
    public class SupportValueData
    {
        public EffectTrigger Trigger { get; set; }

        public ValueModifierBase ValueModifier { get; set; }
    }

    [Description("エフェクトを持つスキル・アイテムに効果を与えます。")]
    [Header("エフェクト修正")]
    public class SupportEffect : ValueEffectBase, IRevisionEffect
    {
        public void SetRevision(Character character, RevisionData revisionData)
        {
        }

        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            if (Trigger != null)
            {
                // Values come from currentData's character, and the modifier applies to the flat
                // value only.
                int diceValue = GetValueDice(currentData.Character, currentData, actionData);
                int val = GetValue(currentData.Character, currentData, actionData);
                if (ValueModifier != null)
                {
                    val = ValueModifier.Apply(currentData, EffectData, val);
                }
                // Every matching effect gets the same bonus. ActualValue becomes 1 only if at
                // least one effect matched.
                actionData.EffectList.RecurrenceChange(effect =>
                {
                    if (Trigger.IsMatch(effect, null))
                    {
                        effect.SupportValueDice += diceValue;
                        effect.SupportValue += val;
                        EffectData.ActualValue = 1;
                    }
                });
            }
            else
            {
                // Without a trigger, the effect counts as used and changes nothing.
                EffectData.ActualValue = 1;
            }
        }

        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Reaction | EditableTimingType.Passive | EditableTimingType.PassiveAction; }
        }

        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            return false;
        }

        [Header("トリガー")]
        [Description("条件とするトリガーを設定します。")]
        public EffectTrigger Trigger { get; set; }

        protected override void SetEffect()
        {
            // The combined SupportValueData form is tried first. A tag holding only an
            // EffectTrigger is the fallback, which sets the trigger but no modifier.
            var tagObject = EffectData.GetTagObject<SupportValueData>();
            if (tagObject != null)
            {
                this.ValueModifier = tagObject.ValueModifier;
                Trigger = tagObject.Trigger;
            }
            else
            {
                var temporaryTrigger = EffectData.GetTagObject<EffectTrigger>();
                if (temporaryTrigger != null)
                {
                    Trigger = temporaryTrigger;
                }
            }
            base.SetEffect();
        }

        public override void DataReflect()
        {
            // When both are null, no tag object is written here.
            if(this.ValueModifier != null || Trigger != null)
            {
                var tagObject = new SupportValueData();
                tagObject.ValueModifier = this.ValueModifier;
                tagObject.Trigger = Trigger;
                EffectData.SetTagObject<SupportValueData>(tagObject);
            }
            base.DataReflect();
        }

        public override string ToString(bool isContinue)
        {
            var value = CreateValueTextWithModifier();
            // Text needs both a trigger and non-empty value text; otherwise the result is empty.
            if (Trigger != null && (!string.IsNullOrEmpty(value)))
            {
                var trigger = Trigger.ToString();
                var last = "の修正を与える。";
                if (isContinue) last = "、";
                return trigger + value + last;
            }
            else
            {
                return "";
            }
        }

        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }
    }
}

/*
 * Turns an effect's stored dependency status into one of five action-revision kinds and applies
 * that kind to a RevisionData. SetEffect reads EffectData.DependencyStatus into Type and then
 * calls the base. DataReflect goes the other way: it copies Value into EffectData and Type back
 * into the inherited DependencyStatus member, then calls the base. SetRevision works out the value
 * for a character, passes it through ValueModifier when one is set, and applies it to AP, SP, hit,
 * range or minimum range. Run is empty, so the effect acts only through SetRevision.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;
using Newtonsoft.Json;
using QuestNotesCommon.Model;

namespace QuestNotesCommon.Effect
{
    [Header("アクション修正")]
    [Description("アクションに効果を与えます。")]
    public class ActionSupportEffect : ValueEffectBase
    {
        /// <summary>
        /// A dependency status other than the five mapped here leaves Type as it was.
        /// </summary>
        protected override void SetEffect()
        {
            if (EffectData.DependencyStatus == Statuses.AP)
            {
                Type = ActionSupoprtEffectType.AP;
            }
            if (EffectData.DependencyStatus == Statuses.SP)
            {
                Type = ActionSupoprtEffectType.SP;
            }
            if (EffectData.DependencyStatus == Statuses.Hit)
            {
                Type = ActionSupoprtEffectType.Hit;
            }
            if (EffectData.DependencyStatus == Statuses.Range)
            {
                Type = ActionSupoprtEffectType.Range;
            }
            if (EffectData.DependencyStatus == Statuses.MinRange)
            {
                Type = ActionSupoprtEffectType.MinRange;
            }

            base.SetEffect();
        }

        /// <summary>
        /// Sets the inherited DependencyStatus member, not EffectData.DependencyStatus directly,
        /// and does so before the base call.
        /// </summary>
        public override void DataReflect()
        {
            EffectData.Value = Value;
            if(Type == ActionSupoprtEffectType.AP)
            {
                DependencyStatus = Statuses.AP;
            }
            if (Type == ActionSupoprtEffectType.SP)
            {
                DependencyStatus = Statuses.SP;
            }
            if (Type == ActionSupoprtEffectType.Hit)
            {
                DependencyStatus = Statuses.Hit;
            }
            if (Type == ActionSupoprtEffectType.Range)
            {
                DependencyStatus = Statuses.Range;
            }
            if (Type == ActionSupoprtEffectType.MinRange)
            {
                DependencyStatus = Statuses.MinRange;
            }
            base.DataReflect();
        }

        [Header("ステータス")]
        [Description("依存するステータスを設定します。")]
        [Category("エフェクト")]
        public ActionSupoprtEffectType Type { get; set; }

        /// <summary>
        /// Returns None whatever the current timing is.
        /// </summary>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }

        /// <summary>
        /// Both flags are combined, so the effect can be edited in passive and passive-action
        /// timings.
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Passive | EditableTimingType.PassiveAction;
            }
        }


        /// <summary>
        /// The ending is a full sentence close, or a comma when another effect's text follows
        /// (isContinue).
        /// </summary>
        public override string ToString(bool isContinue)
        {
            var strValue = CreateValueTextWithModifier();
            var effect = LabelAttribute.GetText(Type);

            var endText = "の修正を与える。";
            if (isContinue)
            {
                endText = "、";
            }

            return string.Format("{0}{1}{2}", effect, strValue, endText);
        }

        public override void Run(IActionData currentData, IActionData actionData = null)
        {
        }

        /// <summary>
        /// sentValue is the dice form of the value and is used only for Hit, where it replaces
        /// HitDice. The numeric value goes through ValueModifier with a null action. AP and SP
        /// subtract the value, so a value of 2 turns data.AP 5 into 3, while Hit, Range and
        /// MinRange add it.
        /// </summary>
        public void SetRevision(Character character, RevisionData data)
        {
            var sentValue = GetValueDice(character, null, null);
            var value = GetValue(character, null, null);

            if(ValueModifier != null)
            {
                value = ValueModifier.Apply(null, EffectData, value);
            }

            if (Type == ActionSupoprtEffectType.AP)
            {
                data.AP -= value;
            }
            if (Type == ActionSupoprtEffectType.SP)
            {
                data.SP -= value;
            }
            if (Type == ActionSupoprtEffectType.Hit)
            {
                data.HitDice = sentValue;
                data.Hit += value;
            }
            if (Type == ActionSupoprtEffectType.Range)
            {
                data.Range += value;
            }
            if (Type == ActionSupoprtEffectType.MinRange)
            {
                data.MinRange += value;
            }
        }
    }
}

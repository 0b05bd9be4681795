/*
 * A passive revision effect that overrides a character's damage type and element. DataReflect
 * stores both settings together as an ElementValueData object in EffectData's tag, and SetEffect
 * reads them back. SetRevision applies them, and a None value on either one leaves that part
 * unchanged.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using System;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Effect
{
    [Header("タイプ変更")]
    [Description("攻撃タイプを変更します。")]
    public class StatusChangeTypeEffect : EffectBase, IRevisionEffect
    {
        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Passive; }
        }

        [Header("タイプ")]
        [Description("ダメージの種類を設定します。")]
        public DamageType DamageType { get; set; }

        [Description("属性を設定します。")]
        [Header("属性")]
        public ElementType ElementType { get; set; }

        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            // Run only marks the effect as used; the change itself happens in SetRevision.
            EffectData.ActualValue = 1;
        }

        public void SetRevision(Character character, RevisionData revisionData)
        {
            // Writes straight to character.RevisionData, and a null character changes nothing.
            if (character != null)
            {
                if (DamageType != DamageType.None)
                {
                    character.RevisionData.DamageType = DamageType;
                }
                if (ElementType != ElementType.None)
                {
                    character.RevisionData.ElementType = ElementType;
                }
            }
        }

        protected override void SetEffect()
        {
            var data = EffectData.GetTagObject<ElementValueData>();
            // With no tag object, both types keep their current values.
            if (data != null)
            {
                DamageType = data.DamageType;
                ElementType = data.ElementType;
            }
            base.SetEffect();
        }

        public override void DataReflect()
        {
            var data = new ElementValueData();
            data.DamageType = DamageType;
            data.ElementType = ElementType;
            EffectData.SetTagObject<ElementValueData>(data);
            base.DataReflect();
        }

        public override string ToString(bool isContinue)
        {
            // Builds the element part, then the damage type part joined with a separator, then the
            // change ending. With both set to None, the result is only the ending. isContinue does
            // not change the text.
            var affect = "";
            if (ElementType != ElementType.None)
            {
                affect = string.Format("属性を{0}", LabelAttribute.GetText(ElementType));
            }

            if (DamageType != DamageType.None)
            {
                if (!String.IsNullOrEmpty(affect))
                {
                    affect += "、";
                }
                affect += string.Format("ダメージタイプを{0}", LabelAttribute.GetText(DamageType));
            }
            affect += "に変更する。";

            return affect;
        }

        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }

        /// <summary>
        /// Returns empty text, since nothing is chained after a type change.
        /// </summary>
        public override string GetChainedText()
        {
            return "";
        }
    }
}

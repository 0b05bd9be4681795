/*
 * A passive revision effect that grants a condition. SetRevision adds ConditionType to the
 * revision's condition list. The type is saved in EffectData.Tag by enum name and parsed back when
 * the tag is non-empty.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Effect
{
    [Description("ステータスコンディションを変化させます。")]
    [Header("ステータスコンディション変化")]
    public class StatusConditionEffect : EffectBase, IRevisionEffect
    {
        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Passive; }
        }

        [Description("コンディションを設定します。")]
        [Header("コンディション")]
        public ConditionType ConditionType { get; set; }

        public void SetRevision(Character character, RevisionData revisionData)
        {
            // Adds to revisionData, not to the character's own RevisionData as
            // StatusChangeTypeEffect does.
            revisionData.ConditionTypes.Add(ConditionType);
        }

        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            // Only marks the effect as used; the condition itself is granted through SetRevision.
            EffectData.ActualValue = 1;
        }

        public override void DataReflect()
        {
            EffectData.Tag = ConditionType.ToString();
        }

        protected override void SetEffect()
        {
            if (!string.IsNullOrEmpty(EffectData.Tag))
            {
                ConditionType = EnumUtility.ToEnum<ConditionType>(EffectData.Tag);
            }
        }

        public override string ToString(bool isContinue)
        {
            // Renders as the bracketed label plus a gain ending, or plus a joining ending when
            // another sentence follows.
            var conditionTypeText = LabelAttribute.GetText(ConditionType);
            var texts = "を得る。";
            if (isContinue) texts = "、";
            return string.Format("[{0}]{1}", conditionTypeText, texts);
        }

        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }

        /// <summary>
        /// Always negative, whatever condition is chosen.
        /// </summary>
        public override bool IsNegative
        {
            get
            {
                return true;
            }
        }
    }
}

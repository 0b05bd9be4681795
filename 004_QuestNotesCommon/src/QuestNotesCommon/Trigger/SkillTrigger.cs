/*
 * Decides whether a trigger fires based on a character skill, and describes that condition as
 * text. The skill id is resolved for the invoker and the skill is loaded. The skill's effect list
 * is then matched against EffectTrigger, or the base variable comparison is used when
 * EffectTrigger is null. FixReferenceValue overwrites the skill id, Value and effect text with
 * values resolved for one invoker. CreateString and ToString build the description, naming the
 * skill when its data can be found.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.DataContainer;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Interface;
    using QuestNotesCommon.Model.Action;
    using QuestNotesCommon.Model.Effect;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Event;
    using QuestNotesCommon.Utility;
    using QuestNotesCommon.Variable;

    /// <summary>
    /// スキルトリガークラス。
    /// </summary>
    [Header("スキル")]
    [Description("スキルの情報で判定します。")]
    public class SkillTrigger : VariableReferenceTriggerBase<CharacterSkillVariableSetter>, IEffectableTrigger
    {
        /// <summary>
        /// エフェクト判定オブジェクトを取得、設定します。
        /// </summary>
        public EffectTrigger EffectTrigger { get; set; }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">トリガーコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            // The skill id is resolved against the invoker before lookup, and Result blocks until
            // the asynchronous load completes.
            CharacterSkill skill = DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(this.Reference.CharacterSkillId.GetActualValue(context.Invoker)).Result;
            if (skill == null)
            {
                // If the skill is not found, the trigger does not fire, even when an effect
                // trigger is set.
                return false;
            }

            if (this.EffectTrigger != null)
            {
                // When an effect trigger is set, its match result replaces the base comparison
                // entirely.
                return this.EffectTrigger.IsMatch(skill.EffectList, context.Invoker);
            }

            return base.IsTriggeredActual(context);
        }

        /// <summary>
        /// 参照値を具体的な値に直します。
        /// </summary>
        /// <param name="invoker">発動者</param>
        public void FixReferenceValue(EventInvoker invoker)
        {
            if (this.EffectTrigger != null)
            {
                // Special text in the effect value is expanded using the invoker before the
                // references are overwritten.
                this.EffectTrigger.Value = TextUtility.ReplaceAllSpecialText(this.EffectTrigger.Value, invoker);
            }

            // Replaces the reference with the value resolved for this invoker.
            this.Reference.CharacterSkillId = this.Reference.CharacterSkillId.GetActualValue(invoker);
            this.Value = this.Value.GetActualValue(invoker);
        }

        /// <summary>
        /// 文字列を作成します。
        /// </summary>
        /// <param name="header">表現タイプ</param>
        /// <param name="type">形式タイプ</param>
        /// <returns>文字列</returns>
        protected override string CreateString(string header, System.Enum type)
        {
            // BaseId looks the value up in the skill container, while Id looks it up in the
            // character skill container.
            if ((CharacterSkillVariableType)type == CharacterSkillVariableType.BaseId)
            {
                IDetailData skill = DataContainerManager.SkillContainer.Get(this.Value.Value);
                if (skill != null)
                {
                    return string.Format("{0}が[{1}]{2}場合", header, skill.Name, this.GetConnectString("の"));
                }
            }
            else if ((CharacterSkillVariableType)type == CharacterSkillVariableType.Id)
            {
                IDetailData characterSkill = DataContainerManager.CharacterSkillContainer.Get(this.Value.Value);
                if (characterSkill != null)
                {
                    return string.Format("{0}が[{1}]{2}場合", header, characterSkill.Name, this.GetConnectString("の"));
                }
            }

            // Used when the type is neither BaseId nor Id, or when the lookup returns null.
            return base.CreateString(header, type);
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            string skillPrefix = string.Empty;
            // The prefix appears only when a skill id reference is set. For example, the id abc
            // gives "[abc]の".
            if (!string.IsNullOrEmpty(this.Reference.CharacterSkillId))
            {
                skillPrefix = string.Format("[{0}]の", this.Reference.CharacterSkillId);
            }

            if (this.EffectTrigger != null)
            {
                // An effect trigger takes precedence over the variable-based description.
                return string.Format("{0}スキルが{1}を{2}場合", skillPrefix, this.EffectTrigger.ToString(), this.GetConnectString("含む"));
            }

            return this.CreateString(skillPrefix + "スキル", this.Reference.Type);
        }
    }
}

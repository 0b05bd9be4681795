/*
 * Reaction trigger that matches the current action by its kind. When a TargetId is set and the
 * action is a skill or item of the selected ActionType, only the ID decides. Otherwise a skill
 * action can be narrowed to spell or physical through IsSpell, and any item action matches the
 * Item type. Any other action matches when it is an ActionData with an equal ActionType. ToString
 * builds the matching description and looks up skill or item names for display.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.DataContainer;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Interface;
    using QuestNotesCommon.Model.Action;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Variable;
    using QuestNotesCommon.Utility;

    /// <summary>
    /// アクションタイプリアクションクラス。
    /// </summary>
    [Header("行動タイプ")]
    [Description("アクションのタイプで判定します。")]
    public class ActionTypeReactionTrigger : ReactionTriggerBase
    {
        /// <summary>
        /// ターゲットIDを取得、設定します。
        /// </summary>
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Description("スキルIDやアイテムIDを指定します。")]
        [Header("ID")]
        public VariableProperty<string> TargetId { get; set; }

        /// <summary>
        /// アクションタイプを取得、設定します。
        /// </summary>
        [Description("判定するアクションのタイプを選択します。")]
        [Header("タイプ")]
        public ActionType ActionType { get; set; }

        /// <summary>
        /// 魔法、かどうかを取得、設定します。
        /// </summary>
        [Description("判定するアクションが魔法か物理かを指定します。")]
        [Header("種類")]
        public CanType IsSpell { get; set; }

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public ActionTypeReactionTrigger()
        {
            this.TargetId = string.Empty;
        }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">判定時のコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            IActionData actionData = context.TargetActionData;
            if (actionData != null)
            {
                // The ID check applies only when the action's kind agrees with ActionType. For
                // example, with a TargetId set for Skill and an item action, this block is skipped
                // and the checks below decide.
                if (!string.IsNullOrEmpty(this.TargetId) && ((actionData.IsSkill && this.ActionType == ActionType.Skill) || (actionData.IsItem && this.ActionType == ActionType.Item)))
                {
                    string targetId = this.TargetId.GetActualValue(context.Invoker);
                    // The resolved ID may equal either the effectable data's own ID or its base
                    // ID, so both a specific entry and its base definition can be named.
                    if (actionData.EffectableData.Id == targetId || actionData.EffectableData.GetBaseId() == targetId)
                    {
                        return true;
                    }

                    return false;
                }

                if (actionData.IsSkill && this.ActionType == ActionType.Skill)
                {
                    // IsSpell None ignores the spell flag, Can requires a spell and Cant requires
                    // a non-spell. Example: IsSpell Cant with a spell skill returns false at the
                    // first inner check.
                    if (this.IsSpell != CanType.None)
                    {
                        if ((actionData.EffectableData as CharacterSkill).Skill.IsSpell)
                        {
                            if (this.IsSpell != CanType.Can)
                            {
                                return false;
                            }

                            return true;
                        }

                        if (this.IsSpell != CanType.Cant)
                        {
                            return false;
                        }

                        return true;
                    }

                    return true;
                }

                if (actionData.IsItem && this.ActionType == ActionType.Item)
                {
                    return true;
                }

                // The remaining actions match only when their concrete type is ActionData with the
                // same ActionType; any other IActionData reaches false.
                ActionData action = actionData as ActionData;
                if (action != null && action.ActionType == this.ActionType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            string actionName;
            if (!string.IsNullOrEmpty(this.TargetId) && this.ActionType == ActionType.Skill)
            {
                string targetId = this.TargetId.GetActualValue();
                IDetailData data = DataContainerManager.CharacterSkillContainer.Get(targetId);
                string name = targetId;
                // When no entry with that ID is found, the raw ID is shown in the brackets instead
                // of a name.
                if (data != null)
                {
                    name = data.Name;
                }

                return string.Format("スキル[{0}]{1}場合", name, this.GetConnectString());
            }

            if (!string.IsNullOrEmpty(this.TargetId) && this.ActionType == ActionType.Item)
            {
                string targetId = this.TargetId.GetActualValue();
                IDetailData data = DataContainerManager.CharacterItemContainer.Get(targetId);
                string name = targetId;
                if (data != null)
                {
                    name = data.Name;
                }

                return string.Format("アイテム[{0}]{1}場合", name, this.GetConnectString());
            }

            // Without a TargetId the type's text is used, prefixed with 魔法 for Can or 物理 for Cant;
            // for example, Skill with Cant gives 物理 followed by the skill type text.
            actionName = this.ActionType.GetText();
            if (this.IsSpell != CanType.None)
            {
                if (this.IsSpell == CanType.Can)
                {
                    actionName = "魔法" + actionName;
                }
                else
                {
                    actionName = "物理" + actionName;
                }
            }

            return string.Format("{0}{1}場合", actionName, this.GetConnectString());
        }
    }
}

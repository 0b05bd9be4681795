/*
 * Reaction trigger that evaluates an inner Trigger against the character who performed the current
 * action, not against the character being tested. It returns false when there is no action data,
 * no acting character or no inner trigger. Otherwise it returns the inner trigger's result
 * unchanged.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Model.Entity;

    /// <summary>
    /// 行動者リアクショントリガークラス。
    /// </summary>
    [Header("行動者")]
    [Description("アクションの行動者で判定します。")]
    public class ActionOwnerReactionTrigger : ReactionTriggerBase
    {
        /// <summary>
        /// 判定の際に使用するトリガーを取得、設定します。
        /// </summary>
        [Header("トリガー")]
        [Description("判定するためのトリガーを設定します。")]
        public TriggerBase Trigger { get; set; }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">判定時のコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            if (context.TargetActionData != null)
            {
                Character owner = context.TargetActionData.Character;
                if (owner != null && this.Trigger != null)
                {
                    // The new context is built from the owner together with the original context,
                    // so the inner trigger judges the owner while the rest of the evaluation input
                    // stays the same.
                    TriggerContext contextTemp = new TriggerContext(owner, context);
                    return this.Trigger.IsTriggered(contextTemp);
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
            if (this.Trigger != null)
            {
                string triggerText = this.Trigger.ToString();
                // If the inner text already contains が, the prefix 行動者の is used so the phrase does
                // not get a second subject marker; otherwise 行動者が is used.
                if (triggerText.Contains("が"))
                {
                    return string.Format("行動者の{0}", triggerText);
                }

                return string.Format("行動者が{0}", triggerText);
            }

            return string.Empty;
        }
    }
}

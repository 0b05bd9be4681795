/*
 * Reaction trigger that evaluates an inner Trigger against the targets of the current action. Each
 * ID in the action's targeted-ID list is looked up in the character container and tested, and the
 * first success returns true. After that, the single TargetCharacter is tested and its result
 * returned. When TargetCharacter is null, the first character attending the scene at the action's
 * location is tested instead. With no action data or no inner trigger the result is false.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.DataContainer;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Model.Action;
    using QuestNotesCommon.Model.Entity;
    using System.Linq;

    /// <summary>
    /// 対象者リアクショントリガークラス。
    /// </summary>
    [Header("対象者")]
    [Description("アクションの対象者で判定します。")]
    public class ActionTargetReactionTrigger : ReactionTriggerBase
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
                // 指定対象者が持つ全対象者に対して評価を行う
                foreach (var targetCharacterId in context.TargetActionData.GetTargetedCharacterId())
                {
                    if (this.Trigger != null)
                    {
                        // Each ID is turned into a character through the character container
                        // before the context is built, and the loop ends at the first target that
                        // satisfies the trigger.
                        var targetContext = new TriggerContext(DataContainerManager.CharacterContainer.Get(targetCharacterId), context);
                        if (this.Trigger.IsTriggered(targetContext))
                        {
                            return true;
                        }
                    }
                }

                // 個体で対象者が存在した場合はそれに対しても評価を行う
                Character target = context.TargetActionData.TargetCharacter;

                // アクションデータから参照するキャラクターが取得できなかった場合はダミーのキャラクターを参照する
                if (target == null)
                {
                    // The fallback takes the scene's attendees at the action's location;
                    // FirstOrDefault yields null when nobody is there, and the check below then
                    // leads to false.
                    target = UserDataManager.Scene.GetAttendCharactersByLocation(context.TargetActionData.Location).FirstOrDefault();
                }

                if (target != null && this.Trigger != null)
                {
                    this.Trigger.IsCounterTrigger = this.Trigger.IsCounterTrigger;
                    TriggerContext contextTemp = new TriggerContext(target, context);
                    // This result is final: once every listed target has failed, the single or
                    // fallback target alone decides.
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
                if (triggerText.Contains("が"))
                {
                    // The prefix follows the inner text: 対象の when it already contains が, and 対象が
                    // otherwise.
                    return string.Format("対象の{0}", triggerText);
                }

                return string.Format("対象が{0}", triggerText);
            }

            return string.Empty;
        }
    }
}

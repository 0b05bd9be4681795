/*
 * Evaluates a trigger condition and records the outcome in the effect data's ActualValue: 1 when
 * the condition is met, 0 when it is not or no trigger is set. SetEffect reads the trigger from
 * the tag and DataReflect writes it back; Run clears the tag after it evaluates. IsEffectable
 * first checks the trigger, then the chained effects. The trigger's kind also decides which
 * editing timing applies to the chained effects. TriggerEffectConsumer reads ActualValue to report
 * a condition that was not met.
 */
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// トリガーの判定を行います。
    /// </summary>
    [Description("トリガーの判定を行います。")]
    [Header("トリガー")]
    public class TriggerEffect
        : EffectBase
    {
        /// <summary>
        /// このエフェクトで行える編集内容を保持したEditableTimingTypeを取得します。
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.All;
            }
        }

        /// <summary>
        /// 連鎖したエフェクトの編集内容を保持したEditableTimingTypeを取得します。
        /// </summary>
        /// <param name="current">親エフェクトの編集内容を保持するEditableTimingType。</param>
        /// <returns>連鎖したエフェクトの編集内容を保持するEditableTimingType。</returns>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            // The trigger's kind matters only under a Passive parent. An ActionTrigger gives
            // PassiveAction, and a reaction or plot trigger gives Reaction. All other cases fall
            // back to the base rule.
            if (current == EditableTimingType.Passive && this.Trigger is ActionTrigger)
            {
                return EditableTimingType.PassiveAction;
            }
            else if (current == EditableTimingType.Passive)
            {
                if (this.Trigger is ReactionTriggerBase)
                {
                    return EditableTimingType.Reaction;
                }
                else if (this.Trigger is PlotTrigger)
                {
                    return EditableTimingType.Reaction;
                }
            }
            return base.GetChainedEditableTimingType(current);
        }

        /// <summary>
        /// エフェクトの処理を行います。
        /// </summary>
        /// <param name="currentData">このエフェクトを格納するアクションデータ。</param>
        /// <param name="actionData">対象のアクションデータ。</param>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            // Without a trigger, the condition counts as not met.
            if (this.Trigger != null)
            {
                // The revision is ValueInt plus SupportValue, so 2 and 1 apply 3. ToString applies
                // ValueInt alone.
                this.Trigger.ApplyRevision(this.EffectData.ValueInt + this.EffectData.SupportValue);
                // The context is built around currentData's character, so currentData must not be
                // null here.
                var context = new TriggerContext(currentData.Character)
                {
                    TargetActionData = actionData,
                    ActionData = currentData,
                    EffectData = this.EffectData,
                    Invoker = this.EffectData.Invoker
                };
                // TriggerEffectConsumer logs a message whenever ActualValue is not 1.
                if (this.Trigger.IsTriggered(context))
                {
                    this.EffectData.ActualValue = 1;
                }
                else
                {
                    this.EffectData.ActualValue = 0;
                }
            }
            else
            {
                this.EffectData.ActualValue = 0;
            }
            // After Run the trigger is no longer in the effect data's tag, but the Trigger
            // property keeps it.
            this.EffectData.Tag = null;
        }

        /// <summary>
        /// 判定する条件となるトリガーを取得、設定します。
        /// </summary>
        [Description("条件とするトリガーを設定します。")]
        [Header("トリガー")]
        public TriggerBase Trigger { get; set; }

        /// <summary>
        /// エフェクトに必要なプロパティへEffectDataの値を設定する処理を派生先で行わせます。
        /// </summary>
        protected override void SetEffect()
        {
            // When the tag holds no trigger, the current Trigger property is left as it is.
            var trigger = this.EffectData.GetTagObject<TriggerBase>();
            if (trigger != null)
            {
                this.Trigger = trigger;
            }
        }

        /// <summary>
        /// EffectDataにプロパティの値を反映させます。
        /// </summary>
        public override void DataReflect()
        {
            // Trigger is passed to the tag even when it is null.
            this.EffectData.SetTagObject(this.Trigger);
        }

        /// <summary>
        /// 現在のデータでエフェクトを適用できるかのサポートをします。
        /// </summary>
        /// <param name="own">自分の値。</param>
        /// <param name="target">対象の値。</param>
        /// <param name="actionData">アクションデータ。</param>
        /// <param name="targetAction">対象のアクションデータ。</param>
        /// <returns>適用可能な場合はtrue、それ以外はfalse。</returns>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            // Unlike the context built in Run, this one carries neither effect data nor invoker,
            // and no revision is applied first.
            var context = new TriggerContext(own)
            {
                TargetActionData = targetAction,
                ActionData = actionData
            };
            // A missing or unmet trigger makes the effect inapplicable before any chained effect
            // is checked.
            if (this.Trigger == null || this.Trigger.IsTriggered(context) == false)
            {
                return false;
            }
            return this.IsChainedEffectable(own, target, actionData, targetAction);
        }

        /// <summary>
        /// このオブジェクトの文字列表現を返します。
        /// </summary>
        /// <returns>このインスタンスの文字列表現。</returns>
        public override string ToString(bool isContinue)
        {
            if (this.Trigger != null)
            {
                // The trigger's revision is changed as a side effect of building the text.
                this.Trigger.ApplyRevision(this.EffectData.ValueInt);
                var text = this.Trigger.ToString();
                // The trailing 、 joins the condition to the text that follows. With no trigger the
                // result is an empty string.
                return text + "、";
            }
            return "";
        }
    }
}

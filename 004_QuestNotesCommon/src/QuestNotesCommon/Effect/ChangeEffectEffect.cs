/*
 * Reaction effect that retypes effects in another action's effect list. ChangeEffectData holds a
 * trigger and a target effect type and is kept in EffectData's tag object by SetEffect and
 * DataReflect. Run sets ActualValue to 1 only when the current action hits. IsEffectable checks
 * whether anything in the target action's effect list matches the trigger. Apply rewrites
 * ActualType and ClientEffectType of each effect the walk matches; when nothing matched, it zeroes
 * the value and clears the hit result. The consumer logs a line naming the trigger's effect type
 * and the new type.
 */
using System.Threading.Tasks;
using Bridge;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// Pair stored as the effect's tag: which effects to match, and the type they are changed to.
    /// </summary>
    [ReflectableAttribute(Inherits = true)]
    public class ChangeEffectData
    {
        public EffectTrigger Trigger { get; set; }

        public EffectType EffectType { get; set; }
    }

    [Header("エフェクト変更")]
    [Description("エフェクト変更を変更します。")]
    public class ChangeEffectEffect : EffectBase, IReactionEffect
    {
        [Header("エフェクト")]
        [Description("無効化させるエフェクトの種類を指定します。")]
        public ChangeEffectData ChangeEffectData { get; set; }

        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Reaction;
            }
        }

        /// <summary>
        /// On a miss ActualValue is left at its prior value.
        /// </summary>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            if(currentData.HitResult.IsHit())
            {
                EffectData.ActualValue = 1;
            }
        }

        /// <summary>
        /// A missing tag object keeps the current ChangeEffectData, which may be null; ToString and
        /// Apply check for that.
        /// </summary>
        protected override void SetEffect()
        {
            var tagObject = EffectData.GetTagObject<ChangeEffectData>();
            if(tagObject != null)
            {
                ChangeEffectData = tagObject;
            }
        }

        public override void DataReflect()
        {
            EffectData.SetTagObject<ChangeEffectData>(ChangeEffectData);
            base.DataReflect();
        }

        /// <summary>
        /// Returns an empty string when no data or no trigger is set.
        /// </summary>
        public override string ToString(bool isContinue)
        {
            if (ChangeEffectData != null && ChangeEffectData.Trigger != null)
            {
                var triggerStr = ChangeEffectData.Trigger.ToString();
                var typeStr = LabelAttribute.GetText(ChangeEffectData.EffectType);
                var str = string.Format("を{0}に変更", typeStr);
                var endText = "する。";

                if (isContinue)
                {
                    endText = "し、";
                }

                return triggerStr + str + endText;
            }
            return "";
        }

        /// <summary>
        /// Expects targetAction, ChangeEffectData and its Trigger to be set, since all three are
        /// read without checks.
        /// </summary>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            return EffectUtility.RecurrenceCheck(targetAction.EffectList, (p) => ChangeEffectData.Trigger.IsMatch(p, EffectData.Invoker)); 
        }

        /// <summary>
        /// isChanged is captured by the lambda so the walk over the effect list can report whether
        /// any match occurred. The method returns false in every case; its outcome is carried in
        /// EffectData instead.
        /// </summary>
        public bool Apply(IActionData currentData, IActionData action)
        {
            bool isChanged = false;
            if(ChangeEffectData != null && ChangeEffectData.Trigger != null)
            {
                EffectUtility.RecurrenceChange(action.EffectList, (effect) =>
                {
                    if(ChangeEffectData.Trigger.IsMatch(effect, EffectData.Invoker))
                    {
                        effect.ActualType = ChangeEffectData.EffectType;
                        effect.ClientEffectType = ChangeEffectData.EffectType;
                        isChanged = true;
                    }
                });
            }

            // With no match the reaction ends with value 0 and HitResult.None.
            if (!isChanged)
            {
                EffectData.ActualValue = 0;
                EffectData.HitResult = HitResult.None;
            }

            return false;
        }
    }

    [ConsumerType(typeof(ChangeEffectEffect))]
    public class ChangeEffectEffectEffectConsumer : EffectConsumerBase<ChangeEffectEffect>
    {
        /// <summary>
        /// Reads Effect.ChangeEffectData and its Trigger directly and returns a null task.
        /// </summary>
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            var changeEffectText = LabelAttribute.GetText(Effect.ChangeEffectData.EffectType);
            var triggerText = LabelAttribute.GetText(Effect.ChangeEffectData.Trigger.EffectType);

            var effectText = $"{triggerText}を{changeEffectText}に変更した。";
            UserDataManager.MainView.LogView.AddMessage(effectText);

            return null;
        }
    }
}

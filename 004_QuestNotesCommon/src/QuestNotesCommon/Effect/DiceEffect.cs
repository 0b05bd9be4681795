/*
 * Reaction effect that rewrites an action's hit dice through a DiceChangerBase stored as
 * EffectData's tag object. Run and Apply both do nothing when either action has called a restart.
 * Apply saves the old dice, lets the changer produce new ones, and shifts the action's HitValue by
 * the change in the dice sum. It then appends the new dice after the old ones in
 * EffectData.HitDices. The consumer logs the changer's description and its result text.
 */
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Effect.DiceChanger;

namespace QuestNotesCommon.Effect
{
    [Header("ダイス操作")]
    [Description("ダイスを操作します。")]
    public class DiceEffect : EffectBase, IReactionEffect
    {
        public DiceChangerBase DiceChanger { get; set; }
        protected override void SetEffect()
        {
            DiceChanger = EffectData.GetTagObject<DiceChangerBase>();
            base.SetEffect();
        }

        public override void DataReflect()
        {
            EffectData.SetTagObject<DiceChangerBase>(DiceChanger);
            base.DataReflect();
        }

        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Reaction;
            }
        }

        /// <summary>
        /// Under a restart, ActualValue keeps its previous value.
        /// </summary>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            if(currentData.IsRestartCalled || actionData.IsRestartCalled)
            {
                return;
            }
            EffectData.ActualValue = 1;
        }

        public override string ToString(bool isContinue)
        {
            if(DiceChanger == null)
            {
                return null;
            }

            return "命中判定の" + DiceChanger.ToString(false);
        }

        /// <summary>
        /// ActualValue becomes the old dice count, so EffectData.HitDices holds that many old dice
        /// followed by the new ones. Example: old dice 2 and 5 (sum 7) changed to 6 and 5 (sum 11)
        /// add 4 to HitValue and leave HitDices as 2, 5, 6, 5.
        /// </summary>
        public bool Apply(IActionData currentData, IActionData action)
        {
            if(currentData.IsRestartCalled || action.IsRestartCalled)
            {
                return false;
            }
            EffectData.HitDices = action.HitDices.ToList();
            EffectData.ActualValue = action.HitDices.Count;
            // The changer is read again from the tag instead of being taken from the DiceChanger
            // property.
            var changer = EffectData.GetTagObject<DiceChangerBase>();

            action.HitDices = changer.Change(action.HitDices).ToList();

            action.HitValue += action.HitDices.Sum() - EffectData.HitDices.Sum();
            EffectData.HitDices.AddRange(action.HitDices);

            return true;
        }

        /// <summary>
        /// Returns None whatever the current timing is.
        /// </summary>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }
    }

    [ConsumerType(typeof(DiceEffect))]
    public class DiceEffectConsumer : EffectConsumerBase<DiceEffect>
    {
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            if (Effect.EffectData.IsEffected())
            {
                var message = $"命中判定の{Effect.DiceChanger.ToString(true)}({Effect.DiceChanger.GetResultText(Effect.EffectData)})";

                UserDataManager.MainView.LogView.AddMessage(message);
            }

            return null;
        }
    }
}

/*
 * Shows a TriggerEffect's outcome. When the recorded ActualValue is anything other than 1, a fixed
 * "conditions not met" message is added to the main view's log.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// TriggerEffectの実行、表現を行います。
    /// </summary>
    [ConsumerType(typeof(TriggerEffect))]
    public class TriggerEffectConsumer
        : EffectConsumerBase<TriggerEffect>
    {
        /// <summary>
        /// 対象にこのエフェクトを表示します。
        /// </summary>
        /// <param name="actionOwner">行動の主。</param>
        /// <param name="targetCharacter">エフェクトの対象キャラクター。</param>
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            if (this.Effect.EffectData.ActualValue != 1)
            {
                UserDataManager.MainView.LogView.AddMessage(string.Format("条件があいません。"));
            }
            // In both cases the method returns null instead of a task.
            return null;
        }
    }
}

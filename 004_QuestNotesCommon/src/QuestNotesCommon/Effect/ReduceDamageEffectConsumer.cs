/*
 * Shows the result of a ReduceDamageEffect. The message, with the reduced amount and expression,
 * appears only when HitResult is not None; Apply sets it to None when no damage matched. Nothing
 * is changed here, because Apply has already lowered the damage values. The method returns null.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    [ConsumerType(typeof(ReduceDamageEffect))]
    public class ReduceDamageEffectConsumer : EffectConsumerBase<ReduceDamageEffect>
    {
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            //命中判定が起こった(攻撃が成功した)場合、表示を行う。

            if (this.Effect.EffectData.HitResult != HitResult.None)
            {
                this.ShowEffectMessage(
                    string.Format("ダメージを{0}軽減！\u3000\u3000{1}",
                    this.Effect.EffectData.ActualValue,
                    this.Effect.ToExpression(actionOwner)
                    )
                    );
            }

            // Returns null rather than a task, as the recovery consumers do.
            return null;
        }
    }
}

/*
 * Hidden effect that records an amount of will used and adds it to the target when shown. Run sets
 * the actual type to UseWill and copies the integer value into ActualValue. The consumer adds
 * ActualValue to targetCharacter.UsedWill and returns a null task.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Dependency;

namespace QuestNotesCommon.Effect
{
    [Browsable(false)]
    [Header("Will使用")]
    [Description("対象に対してアクションを起こします。")]
    public class UseWillEffect : EffectBase
    {
        /// <summary>
        /// Produces no description text.
        /// </summary>
        public override string ToString(bool isContinue)
        {
            return "";
        }

        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            EffectData.ActualType = Model.Effect.EffectType.UseWill;
            EffectData.ActualValue = EffectData.ValueInt;
        }
    }

    [ConsumerType(typeof(UseWillEffect))]
    public class UseWillEffectConsumer : EffectConsumerBase<UseWillEffect>
    {
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            targetCharacter.UsedWill += Effect.EffectData.ActualValue;
            return null;
        }
    }
}

/*
 * Instead of logging, showing a RoundEffect registers its EffectData, with the Tag written by
 * RoundEffect.Run, through Board.AddRoundEffect.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;

using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Effect;
using System.Threading.Tasks;

namespace QuestNotesCommon.Effect
{
    [ConsumerType(typeof(RoundEffect))]
    public class RoundEffectConsumer : EffectConsumerBase<RoundEffect>
    {
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            UserDataManager.Character.Board.AddRoundEffect(Effect.EffectData);
            return null;
        }
    }
}

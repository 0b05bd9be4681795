/*
 * Shows the result of a ReplaceEffect by writing one line to the main log view. When the target is
 * in the acting character's party but is not that character, the target also speaks its Assisted
 * phrase.
 */
using QuestNotesCommon.Dependency;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Effect
{
    [ConsumerType(typeof(ReplaceEffect))]
    public class ReplaceEffectConsumer : EffectConsumerBase<ReplaceEffect>
    {
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            var message = $"対象を変更した。";

            if (targetCharacter != null)
            {
                if (targetCharacter.IsSamePartyWith(actionOwner.Id) && actionOwner.Id != targetCharacter.Id)
                {
                    targetCharacter.TalkPhrase(PhraseType.Assisted);
                }

                // The log names the target for None and the action owner for Self. Other types, or
                // a null target, keep the generic message.
                if (Effect.ReplaceType == ReplaceType.None)
                {
                    message = $"対象を {targetCharacter.Name} に変更した。";
                }
                else if (Effect.ReplaceType == ReplaceType.Self)
                {
                    message = $"対象を {actionOwner.Name} に変更した。";
                }
            }
            UserDataManager.MainView.LogView.AddMessage(message);
            return null;
        }
    }
}

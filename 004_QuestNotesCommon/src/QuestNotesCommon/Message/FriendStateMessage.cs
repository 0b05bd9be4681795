/*
 * Updates the local friend list when a friend broadcasts a state change. The sender is matched
 * against each friend's target id, and that friend's CurrentScenarioId is cleared on OpenBoard or
 * set on OpenQuest.
 */
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Message
{
    public class FriendStateMessage: BroadcastMessageBase
    {
        [DataMember]
        public FriendActivity Activity { get; set; }
    }

    [ConsumerType(typeof(FriendStateMessage))]
    public class FriendStateMessageConsumer : MessageConsumerBase<FriendStateMessage>
    {
        public override void Invoke()
        {
			// Only the first friend whose target id equals the sender is used; a sender who is not
			// a friend is ignored.
			var friend = UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == Message.FromCharacterId).FirstOrDefault();
            if (friend != null)
            {
                if (Message.Activity == FriendActivity.OpenBoard)
                {
                    friend.PlayerCharacterTarget.CurrentScenarioId = null;
                }
                else if (Message.Activity == FriendActivity.OpenQuest)
                {
                    // Any other Activity value leaves CurrentScenarioId unchanged.
                    friend.PlayerCharacterTarget.CurrentScenarioId = "scenario";
                }
            }
        }

    }
}

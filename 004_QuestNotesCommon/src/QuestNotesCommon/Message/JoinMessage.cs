/*
 * Announces that a character joined a room or a party. JoinRoom waits for the room load, then adds
 * the joiner to the local room's characters. JoinParty marks the cached joiner as belonging to the
 * party whose id is TargetId. Both ignore messages sent by the local character.
 */
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Board;
using System.Runtime.Serialization;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Message
{
    public class JoinMessage : AttendMessageBase
    {
        [DataMember]
        public string Password { get; set; }


        [DataMember]
        public Model.Board.Location Location { get; set; }
    }

    [ConsumerType(typeof(JoinMessage))]
    public class JoinMessageConsumer : MessageConsumerBase<JoinMessage>
    {
        public override void Invoke()
        {
            if (Message.AttendType == AttendType.Room)
            {
                JoinRoom();
            }
            if(Message.AttendType == AttendType.Party)
            {
                JoinParty();
            }
        }

        private void JoinParty()
        {
            if (UserDataManager.Character.Id == Message.FromCharacterId)
            {
                return;
            }
            var character = DataContainer.DataContainerManager.CharacterContainer.Get(Message.FromCharacterId);

            if (character != null)
            {
                // Only the party id is set on the new Party object, and only characters already in
                // CharacterContainer are updated.
                var party = new Model.Entity.Party();
                party.Id = Message.TargetId;
                character.Party = party;
            }
        }

        private void JoinRoom()
        {
            if (UserDataManager.Character.Id == Message.FromCharacterId)
            {
                return;
            }

            UserDataManager.AsyncContext.DispatcherBeginInvokeContinueWithRoomLoad(() =>
            {
                // The room is read inside the callback, after the room load, so if the local
                // character has no room by then the join is skipped.
                var room = Manager.UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
                if (room != null)
                {

                    DataContainer.DataContainerManager.CharacterContainer.GetOrLoadAsync(Message.FromCharacterId).ContinueWithOnDispatcher(p =>
                    {
                        var character = p.Result;
                        if (character != null)
                        {
                            // A joiner who was the pending invitee clears InvitingCharacterId
                            // before being added to the room.
                            if (room.InvitingCharacterId == character.Id)
                            {
                                room.InvitingCharacterId = null;
                            }
                            room.Characters.Add(character);
                        }
                    });
                }
            });
        }




    }
}

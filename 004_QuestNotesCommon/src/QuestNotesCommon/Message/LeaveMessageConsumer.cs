/*
 * Processes a notice that a character has left, and takes one of three paths depending on what the
 * character was attending: the board, a room or a party. Each path reads the same message fields
 * (sender, notifier, owner, target) and changes state shared through UserDataManager and
 * DataContainerManager. The board and party paths rebuild the scene's character list right away.
 * The room path queues removal of the character from the session room until after room loading,
 * but changes the owner in the room list immediately.
 */
using System;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Message
{
    [Dependency.ConsumerType(typeof(LeaveMessage))]
    public class LeaveMessageConsumer : MessageConsumerBase<LeaveMessage>
    {
        /// <summary>
        /// The three checks are separate ifs, but AttendType holds one value, so at most one path
        /// runs. Any other attend type does nothing.
        /// </summary>
        public override void Invoke()
        {
            if(Message.AttendType == AttendType.Board)
            {
                LeaveBoard();
            }
            if(Message.AttendType == AttendType.Room)
            {
                LeaveRoom();
            }
            if(Message.AttendType == AttendType.Party)
            {
                LeavelParty();
            }
        }

        private void LeaveBoard()
        {
            // A leaver who shares the local character's party is left in the scene and cache on
            // this path.
            if(UserDataManager.Character.IsSamePartyWith(Message.FromCharacterId))
            {
                return;
            }
            // The board operator is taken from the notifier before the leaver is removed.
            UserDataManager.RefreshBoardOperator(Message.NotifierId);
            var character = UserDataManager.Scene.GetCharacters().Find(Message.FromCharacterId);
            if(character != null)
            {
                UserDataManager.Scene.RemoveCharacter(character);
            }
            // The cached character is cleared even when the scene had no matching entry.
            DataContainer.DataContainerManager.ClearCharacter(Message.FromCharacterId);                   
        }

        private void LeaveRoom()
        {
            // This callback runs after room loading, so the owner update below happens first even
            // though it appears later in the method.
            UserDataManager.AsyncContext.DispatcherBeginInvokeContinueWithRoomLoad(() =>
            {
                var sessionRoom = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
                if(sessionRoom != null)
                {
                    var character = sessionRoom.Characters.Find(Message.FromCharacterId);
                    if(character != null)
                    {
                        sessionRoom.Characters.Remove(character);
                        // Only when the leaver owned a session room does this client log a notice
                        // and leave the room itself. Any other leaver is just removed from the
                        // member list.
                        if(sessionRoom.IsSession && sessionRoom.OwnerId == character.Id)
                        {
                            UserDataManager.MainView.LogView.AddMessage("マスターが離脱しました。");
                            sessionRoom.Leave();
                        }
                    }
                }
            });
            // An empty OwnerId leaves the room list untouched. Otherwise the room's entry is
            // removed, given the new owner and added back to Rooms.
            if(!string.IsNullOrEmpty(Message.OwnerId))
            {
                var room = UserDataManager.Rooms.Find(Message.TargetId);
                if(room != null)
                {
                    UserDataManager.Rooms.Remove(room);
                    room.OwnerId = Message.OwnerId;
                    UserDataManager.Rooms.Add(room);
                }
            }
        }

        private void LeavelParty()
        {
            // The local character's own party-leave message is ignored.
            if(Message.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }
            var partyCharacter = UserDataManager.Character.GetPartyCharactersOrOwn().Find(Message.FromCharacterId);
            if(partyCharacter != null)
            {
                var character = DataContainer.DataContainerManager.CharacterContainer.Get(Message.FromCharacterId);
                DataContainer.DataContainerManager.CharacterContainer.Set(character);
                // The party operator and owner are overwritten from the message before the member
                // is removed.
                UserDataManager.Character.Party.OperatorId = Message.NotifierId;
                UserDataManager.Character.Party.OwnerId = Message.OwnerId;
                UserDataManager.Character.Party.Character.Remove(character);
                if(UserDataManager.IsInQuest())
                {
                    var scenario = DataContainer.DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario();
                    // A quest is cancelled only when an original member leaves an uncleared
                    // scenario. The return to the quest point waits until the caution window is
                    // closed.
                    if((scenario != null) && (character.IsOriginal) && (scenario.QuestState != QuestState.Cleared))
                    {
                        var message = "クエスト中に、パーティーの参加者が変更されたので、クエストをキャンセルします。" + Environment.NewLine + "クエストポイントに戻ります。";
                        Dependency.DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Caution).ContinueWithOnDispatcher(p =>
                        {
                            UserDataManager.BoardNavigator.ReturnQuestPointAsync();
                        });
                    }
                }
            }
            // This step runs whether or not the party lookup found the leaver. Party-member
            // entries leave the scene; other characters stay but lose their party links.
            var attendCharacter = UserDataManager.Scene.GetCharacters().Find(Message.FromCharacterId);
            if(attendCharacter != null)
            {
                if(attendCharacter.IsPartyMember)
                {
                    UserDataManager.Scene.RemoveCharacter(attendCharacter);
                }
                else
                {
                    attendCharacter.Party = null;
                    attendCharacter.PartyId = null;
                    UserDataManager.Scene.AddOrUpdate(attendCharacter);
                }
            }
        }
    }
}

/*
 * Handles invitations between characters for parties, friends, trades, rooms and quests.
 * InviteMessage carries the invite type, a target id and a Value whose use depends on the type:
 * party name in the prompt, room id, quest window argument or NPC level.
 * CreateNpcPartyInviteMessage builds NPC party invites. The consumer drops blocked or unknown
 * senders and refuses invites the local character can't take. It then asks the user through a
 * notify window, and ReplyInvite sends an AcceptMessage, updates the friend list or joins the
 * room.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
    public class InviteMessageBase : CallbackMessageBase
    {

        [DataMember]
        public InviteType InviteType { get; set; }

        [DataMember]
        public string TargetId { get; set; }

        public override string ToString()
        {
            // Example: a Party invite with TargetId "c1" gives "[InviteMessage Type:Party
            // Target:c1]"; with a null or empty TargetId the Target part is left out.
            if (String.IsNullOrEmpty(TargetId))
            {
                return String.Format("[{0} Type:{1}]", this.GetType().Name, InviteType.ToString());
            }
            else
            {
                return String.Format("[{0} Type:{1} Target:{2}]", this.GetType().Name, InviteType.ToString(), TargetId);
            }
        }
    }

    public class InviteMessage : InviteMessageBase
    {
        public const int FreeInvitePartyLimit = 5;
        public const int QuickInviteCost = 10;

        [DataMember]
        public string Value { get; set; }


        /// <summary>
        /// Gets or loads the character base asynchronously and builds the message on the
        /// dispatcher. When the result is null it logs that the character doesn't exist and the
        /// task yields null.
        /// </summary>
        public static System.Threading.Tasks.Task<InviteMessage> CreateNpcPartyInviteMessage(string characterId, int syncTo = 0, bool isGuest = false)
        {
            return DataContainerManager.CharacterBaseContainer.GetOrLoadAsync(characterId).ContinueWithOnDispatcher(p =>
            {
                if (p.Result == null)
                {
                    UserDataManager.MainView.LogView.AddMessage("指定したキャラクターが存在しません。");
                    return null;
                }
                var revision = new Model.Character.LevelRevision();
                var revisionLevel = 0;
                // NPCs get their level from LevelRevision.GetActualLevel with 99 as the second
                // argument, while player characters use syncTo as given, 0 by default. The level
                // is sent as text, so syncTo 30 becomes Value "30".
                if (p.Result.IsPlayerCharacter == false)
                {
                    revisionLevel = revision.GetActualLevel(p.Result, 99);
                }
                else
                {
                    revisionLevel = syncTo;
                }
                var result = new InviteMessage();
                if (isGuest == true)
                {
                    result.InviteType = Message.InviteType.PartyNpcGuest;
                }
                else
                {
                    result.InviteType = Message.InviteType.PartyNpc;
                }            
                result.TargetId = characterId;
                result.Value = revisionLevel.ToString();
                return result;
            });
        }
    }

    [ConsumerType(typeof(InviteMessage))]
    public class InviteMessageConsumer : MessageConsumerBase<InviteMessage>
    {
        public override void Invoke()
        {
            // Blocked senders are dropped silently, and so are senders not already in
            // CharacterContainer, since Get is used rather than a load.
            if (BlockChecker.IsBlocked(Message.FromCharacterId) == false)
            {
                var character = DataContainerManager.CharacterContainer.Get(Message.FromCharacterId);
                if (character == null)
                {
                    return;
                }
                if (this.Message.InviteType == InviteType.Quest)
                {
                    // A quest invite from the local character is ignored. From anyone else it sets
                    // the sender's NavigateRequest, logs the request and opens the quest window
                    // with Value.
                    if (character.Id != UserDataManager.Character.Id)
                    {
                        character.CharacterBase.PlayerCharacter.NavigateRequest = "Scenario";
                        UserDataManager.MainView.LogView.AddMessage(character.CharacterBase.Name + "がクエストの参加を募集しています。");
                        UserDataManager.MainView.ShowQuestWindow(Message.Value);
                    }
                }
                else
                {
                    string contents = "";
                    // The bell plays before the checks below, so an invite refused because of an
                    // existing party, a full friend list or an existing room still sounds it.
                    UserDataManager.SoundManager.PlaySystemSound("Sound/bell.mp3");
                    if (this.Message.InviteType == InviteType.Party)
                    {
                        if(UserDataManager.Character.Party != null)
                        {
                            UserDataManager.MainView.LogView.AddMessage(String.Format("{0}からパーティー「{1}」への参加申請されましたが、既に他のパーティーに参加しています。",character.Name,Message.Value));
                            return;
                        }
                        contents = String.Format("{0}からパーティー「{1}」への参加申請されました。" + Environment.NewLine + "承諾しますか？", character.Name, Message.Value);
                    }
                    else if (this.Message.InviteType == InviteType.Friend)
                    {
                        // With 50 or more friends the request is logged and dropped without a
                        // prompt; at 49 it still goes through.
                        if (UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Count >= 50)
                        {
                            UserDataManager.MainView.LogView.AddMessage(String.Format("{0}からフレンド申請されましたが、登録数が限界です。", character.Name));
                            return;
                        }
                        contents = String.Format("{0}からフレンド申請されました。" + Environment.NewLine + "承諾しますか？", character.Name);
                        // The sender is recorded as Invited before the user answers; ReplyInvite
                        // later accepts or cancels that entry.
                        UserDataManager.Character.CharacterBase.PlayerCharacter.AddFriendCharacter(Message.FromCharacterId, FriendState.Invited);
                    }
                    else if(this.Message.InviteType == InviteType.Trade)
                    {
                        contents = String.Format("{0}からトレードを申請されました。" + Environment.NewLine + "承諾しますか？", character.Name);
                        // While a quest is running, the prompt adds a warning that traded data is
                        // not restored if the quest is cancelled.
                        if (UserDataManager.IsInQuest() == true)
                        {
                            contents = String.Format("{0}からトレードを申請されました。" + Environment.NewLine +"トレードしたデータはクエストをキャンセルしても復元しません。"+Environment.NewLine + "承諾しますか？", character.Name);
                        }

                    }else if (this.Message.InviteType == InviteType.Room)
                    {
                        // Value holds the room id; an unknown room ends the handling with no
                        // message.
                        var room = UserDataManager.Rooms.Find(Message.Value);
                        if(room == null) { return; }
                        if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null)
                        {
                            UserDataManager.MainView.LogView.AddMessage(String.Format("{0}からルームに招待されましたが、既にルームに参加しています。", character.Name));
                            return;
                        }
                        contents = String.Format("{0}からルーム[{1}]に招待されました。" + Environment.NewLine + "承諾しますか？", character.Name,room.Name);
                    }

                    // The dialog is not awaited, so the tutorial below shows right away;
                    // ReplyInvite runs on the dispatcher once the user answers.
                    DependencyUtility.Current.ShowNotifyTaskAsync(contents, NotifyWindowButton.OKCancel, NotifyWindowType.CharacterInvite, character).ContinueWithOnDispatcher(p =>
                    {
                        ReplyInvite(p.Result);
                    });

                    TutorialUtility.ShowTutorial(Enums.TutorialType.Invite);

                }

            }
        }


        private void ReplyInvite(bool? result)
        {
            // Only an explicit true accepts. False and null both take the decline path, where only
            // friend requests need undoing.
            if (result == true)
            {
                var fromCharacterId = this.Message.FromCharacterId;
                if (this.Message.InviteType == InviteType.Party)
                {
                    // Accepting a party invite sends an AcceptMessage back, aimed at the inviter.
                    var message = new AcceptMessage();
                    message.InviteType = InviteType.Party;
                    message.TargetId = Message.FromCharacterId;
                    UserDataManager.QuestNotesClient.SendMessage(message);
                }

                if (this.Message.InviteType == InviteType.Friend)
                {
                    UserDataManager.Character.CharacterBase.PlayerCharacter.AcceptFriendRequest(Message.FromCharacterId);
                }

                if(this.Message.InviteType == InviteType.Trade)
                {
                    AcceptInviteTrade(fromCharacterId);
                }

                if (this.Message.InviteType == InviteType.Room)
                {
                    AccpetInviteRoom();
                }
            }
            else
            {
                if (this.Message.InviteType == InviteType.Friend)
                {
                    UserDataManager.Character.CharacterBase.PlayerCharacter.CancelFriendRequest(Message.FromCharacterId);
                }
            }

        }
        private void AccpetInviteRoom()
        {


            // The room is looked up again because it may have gone while the dialog was open; if
            // so, nothing is sent.
            var room = UserDataManager.Rooms.Find(Message.Value);
            if(room== null) { return; }

            room.SendJoinMessage();
        }

        private void AcceptInviteTrade(string characterId)
        {
            AcceptMessage acceptMessage = new AcceptMessage();
            // Trade acceptance answers with TradeStart rather than Trade.
            acceptMessage.InviteType = InviteType.TradeStart;
            acceptMessage.TargetId = characterId;
            UserDataManager.QuestNotesClient.SendMessage(acceptMessage);
        }
    }

}

/*
 * Defines a login-state message that carries a notifier id and a state, plus a consumer that sends
 * each state to its own handler: party logout, board login, board logout, or friend login/logout.
 * Board login registers a pending task with CharacterLoadMonitor before the character is loaded or
 * found, and completes it once the scene is updated. Board logout removes the character's queued
 * actions before changing the scene. If this client is the board event notifier, it then restores
 * the events and moves tied to that character. Several handlers refresh the board or party
 * operator from NotifierId.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Message
{
    public class LoginStateChangedMessage : CallbackMessageBase
    {
        [DataMember]
        public string NotifierId { get; set; }
        [DataMember]
        public LoginState State { get; set; }
        public override string ToString()
        {
            // For example, a board login produces "[LoginStateChangedMessage] LoginBoard "
            // followed by the sender id.
            return string.Format("[{0}] {1} {2}", this.GetType().Name, State, FromCharacterId);
        }
    }

    [Dependency.ConsumerType(typeof(LoginStateChangedMessage))]
    public class LoginStateChangedMessageConsumer : MessageConsumerBase<LoginStateChangedMessage>
    {
        public override void Invoke()
        {
            // State holds one value, so at most one handler runs. Other states are ignored.
            if(Message.State == LoginState.LogoutParty)
            {
                LogoutParty();
            }
            if(Message.State == LoginState.LoginBoard)
            {
                LoginBoardAsync();
            }
            if(Message.State == LoginState.LogoutBoard)
            {
                LogoutBoard();
            }
            if(Message.State == LoginState.LoginFriend || Message.State == LoginState.LogoutFriend)
            {
                FriendStateChange();
            }
        }

        private void LogoutBoard()
        {
            //自分専用のセッションイベント（ソロエリア用）のログインは無視
            if(Message.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }
            //イベント開始時の位置が取得出来なくなるので、先にアクションを削除する
            UserDataManager.ActionManager.RemoveActionItemListByCharacterId(Message.FromCharacterId, false);

            // The operator is refreshed even when the character is not found in the scene.
            UserDataManager.RefreshBoardOperator(Message.NotifierId);

            // This starts as the sender but is replaced by OperateFor when the character was
            // operating for another id, so the restores below target that id.
            var fromCharacterId = Message.FromCharacterId;

            var character = UserDataManager.Scene.GetCharacters().Find(Message.FromCharacterId);
            if(character != null)
            {
                if(!String.IsNullOrEmpty(character.OperateFor))
                {
                    fromCharacterId = character.OperateFor;
                }
                // A player who logs out while auto-away is reset to Online.
                if((character.CharacterBase.IsPlayerCharacter) && (character.CharacterBase.PlayerCharacter.LoginStatus == LoginStatus.AutoAway))
                {
                    character.CharacterBase.PlayerCharacter.LoginStatus = LoginStatus.Online;
                }
                character.OperateFor = null;
                character.IsLogin = false;
                // On an open board with Round == -1, the character and any party members left
                // without a player are removed. Otherwise the character stays in the scene and is
                // marked as logged out.
                if((UserDataManager.Character.Board.IsOpened) && (UserDataManager.Character.Board.Round == -1))
                {
                    UserDataManager.Scene.RemoveCharacter(character);
                    UserDataManager.Scene.RemovePartyMemberIfPlayerNotExist(character);
                }
                else
                {
                    UserDataManager.Scene.AddOrUpdate(character);
                }
            }
            if(UserDataManager.IsBoardEventNotifier)
            {
                //そのキャラクターが削除したイベントを復旧する
                UserDataManager.EventManager.OtherEventContainer.Restore(fromCharacterId);
                UserDataManager.MoveMonitor.Restore(fromCharacterId);
            }
        }

        private void FriendStateChange()
        {
            // The friend entry is matched by the target's id. A sender who is not a friend does
            // nothing.
            var friend = UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == Message.FromCharacterId).FirstOrDefault();
            if(friend != null)
            {
                // Logout records the current time as LastLogin and resets AutoAway to Online.
                // Login sets LastLogin to null.
                if(Message.State == LoginState.LogoutFriend)
                {
                    if(friend.PlayerCharacterTarget.LoginStatus == LoginStatus.AutoAway)
                    {
                        friend.PlayerCharacterTarget.LoginStatus = LoginStatus.Online;
                    }
                    friend.PlayerCharacterTarget.LastLogin = DateTime.Now;
                }
                else
                {
                    friend.PlayerCharacterTarget.LastLogin = null;
                }
                // The friend entry is removed and added back, so the updated entry is put back
                // into CharacterFriend.
                UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Remove(friend);
                UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Add(friend);
            }
        }
        private void LoginBoardAsync()
        {
            // The local character's own board login is ignored.
            if(Message.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }
            // The task is registered under the sender id before any loading starts. Both paths
            // below call TrySetResult(true), including when the load returns null or the character
            // is not cached.
            var taskSource = new TaskCompletionSourceExtend<bool>();
            UserDataManager.ActionManager.CharacterLoadMonitor.CreateTask(Message.FromCharacterId, taskSource.Task);

            UserDataManager.RefreshBoardOperator(Message.NotifierId);
            
            BoardObject boardObject = UserDataManager.Scene.GetBoardObject(Message.FromCharacterId);
            
            //最初のラウンドでは無い
            if(boardObject == null)
            {
                //ラウンド0
                UserDataManager.ActionManager.CharacterLoadMonitor.Load(UserDataManager.Character.Board, Message.FromCharacterId)
                               .ContinueWithOnDispatcher(task =>
                    {
                        if(task.Result != null)
                        {
                            // The character comes from the container and takes the loaded location
                            // before it is added to the scene.
                            var character = DataContainerManager.CharacterContainer.Get(Message.FromCharacterId);
                            if(character != null)
                            {
                                character.Location = task.Result.Location;
                                LoginBoardEnd(character);
                            }
                        }
                        taskSource.TrySetResult(true);
                    });
            }
            else
            {
                var boardCharacter = boardObject.Character;
                LoginBoardEnd(boardCharacter);
                taskSource.TrySetResult(true);
            }
        }
        
        //全員向け、最初のラウンド
        private void LoginBoardEnd(Character character)
        {
            // A login for a different board than the local character's is ignored, but the load
            // task is still completed by the caller.
            if(Message.BoardId != UserDataManager.Character.Board.Id)
            {
                return;
            }
            // Only original characters outside a party are marked as logged in.
            if((character.IsPartyMember == false) && (character.IsOriginal))
            {
                character.IsLogin = true;
            }
            UserDataManager.Scene.AddOrUpdate(character);
            // Tutorials and character details are shown only for characters attending the scene,
            // and details are skipped for blocked ids.
            if(character.IsAttendScene())
            {
                ShowTutorial(character);
                if(!BlockChecker.IsBlocked(character.Id))
                {
                    UserDataManager.ConfigData.ShowCharacterDetail(character);
                }
            }
            // Enemy state is refreshed and action plots are queued for every login on this board.
            UserDataManager.ActionManager.SceneState.RefreshEnemyState();
            UserDataManager.ActionManager.AddActionPlotItemAsync(character);
            // Only original non-party characters reset following, send the event position and show
            // a tag. The login log line appears only for other members of the local character's
            // party.
            if((character.IsOriginal) && (character.IsPartyMember == false))
            {
                var boardObject = UserDataManager.Scene.GetBoardObject(character.Id);
                if(boardObject != null)
                {
                    boardObject.Follow.Reset();
                }
                if((UserDataManager.Character.IsSamePartyWith(character.Id)) && (UserDataManager.Character.Id != character.Id))
                {
                    UserDataManager.MainView.LogView.AddMessage(character.Name + " がログインしました。");
                }
                UserDataManager.EventManager.EventSyncer.SendEventPosition(Message.FromCharacterId);
                if(!BlockChecker.IsBlocked(character.Id))
                {
                    UserDataManager.MainView.ShowCharacterTag(character);
                }
            }
        }

        //全員向け、最初のラウンド
        private static void ShowTutorial(Character character)
        {
            // Both checks are independent, so a character that is both boss and rare triggers both
            // tutorials.
            if(character.IsBoss)
            {
                TutorialUtility.ShowTutorial(TutorialType.Boss);
            }
            if(character.IsRare)
            {
                TutorialUtility.ShowTutorial(TutorialType.Rare);
            }
        }
        private void LogoutParty()
        {
            // The lookup includes the local character. Only other members are marked as logged out
            // and logged, but the operator is updated in either case.
            var partyCharacter = UserDataManager.Character.GetPartyCharactersOrOwn().Find(Message.FromCharacterId);
            if(partyCharacter != null)
            {
                if(partyCharacter.Id != UserDataManager.Character.Id)
                {
                    partyCharacter.IsLogin = false;
                    UserDataManager.MainView.LogView.AddMessage(partyCharacter.Name + " がログアウトしました。");
                }
                UserDataManager.Character.Party.OperatorId = Message.NotifierId;
                // When the local character becomes the notifier, it restores the event syncer.
                if(UserDataManager.Character.Id == Message.NotifierId)
                {
                    UserDataManager.EventManager.EventSyncer.Restore();
                }
            }
        }
    }
}

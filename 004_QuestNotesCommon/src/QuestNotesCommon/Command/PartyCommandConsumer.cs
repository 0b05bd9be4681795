/*
 * Carries out the party command only on the client in the notify role, and other clients complete
 * at once. A non-empty character id goes to Join or Kick according to IsJoin, and an empty one
 * logs an error. Kick and a Join during a quest send requests through QuestNotesClient and finish
 * from later callbacks. A Join outside a quest registers the character as a friend instead of
 * adding it to the party.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Message;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Command
{
    [ConsumerType(typeof(PartyCommand))]
    public class PartyCommandConsumer : CommandConsumerBase<PartyCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            if (!eventInvoker.IsInNotifyRole())
            {
                TaskSource.TrySetResult(true);
                return;
            }

            var id = this.Command.CharacterId.GetActualValue(eventInvoker);

            if (!string.IsNullOrEmpty(id))
            {
                if (this.Command.IsJoin)
                {
                    this.Join(id);
                }
                else
                {
                    this.Kick(id);
                }
            }
            else
            {
                MasterUtility.AddLog("IDを指定してください", CommandLogType.Error);
                TaskSource.TrySetResult(true);
            }
        }

        private void Kick(string replacedId)
        {
            // A character matches when the id equals its Id, its CharacterBase Id or its
            // BaseCharacterId, and the first match from GetPartyCharactersOrOwn is used.
            var character = UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.Id == replacedId || (p.CharacterBase != null && p.CharacterBase.Id == replacedId) || p.BaseCharacterId == replacedId).FirstOrDefault();

            if (character == null)
            {
                MasterUtility.AddLog("キャラクターが見つかりません。", CommandLogType.Error);
                TaskSource.TrySetResult(true);
                return;
            }

            // During a quest, only characters marked IsTemp may be removed.
            if (UserDataManager.IsInQuest() && !character.IsTemp)
            {
                MasterUtility.AddLog("クエスト中に追加したキャラクター以外は変更できません。", CommandLogType.Error);
                TaskSource.TrySetResult(true);
                return;
            }

            // The handler is subscribed before the kick message is sent, so a change arriving
            // after the send is not missed. The command completes on the first change of any kind
            // to the party collection.
            UserDataManager.Character.Party.Character.CollectionChanged += Character_CollectionChanged;

            var message = new KickMessage();
            message.TargetCharacterId = character.Id;
            message.AttendType = AttendType.Party;
            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }

        void Character_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The handler unsubscribes first, so later changes to the collection no longer reach
            // this consumer.
            UserDataManager.Character.Party.Character.CollectionChanged -= Character_CollectionChanged;
            TaskSource.TrySetResult(true);
        }

        /// <summary>
        /// Sends a FriendNpc invite and then mirrors the friendship locally. It links the
        /// character's player record back to the character and adds a CharacterFriend in state None
        /// to the player's own friend list.
        /// </summary>
        private void InviteFriend(CharacterBase character)
        {
            InviteMessage message = new InviteMessage();
            message.InviteType = InviteType.FriendNpc;
            message.TargetId = character.Id;

            UserDataManager.QuestNotesClient.SendMessage(message, false);
            UserDataManager.MainView.LogView.AddMessage(string.Format("{0}をパーティー編成で呼び出せるようになりました。", character.Name));

            character.PlayerCharacter.CharacterBase = character;
            UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Add(new CharacterFriend() { FriendState = FriendState.None, PlayerCharacterTarget = character.PlayerCharacter  });
        }

        private void Join(string characterId)
        {
            // The party limit is 4, raised to 5 during a quest. For example, outside a quest 4
            // current members is full, while in a quest a fifth can still join.
            int joinCount = 4;

            if (UserDataManager.IsInQuest())
            {
                joinCount++;
            }

            if (UserDataManager.Character.GetPartyCharactersOrOwn().Count() >= joinCount)
            {
                UserDataManager.MainView.LogView.AddMessage("パーティー参加人数が最大です。");
                TaskSource.SetResult(true);
                return;
            }

            // Duplicates are detected only by CharacterBase Id.
            if (UserDataManager.Character.GetPartyCharactersOrOwn().Any(p => p.CharacterBase != null && p.CharacterBase.Id == characterId))
            {
                UserDataManager.MainView.LogView.AddMessage("既に同一のキャラクターが参加しています。");
                TaskSource.SetResult(true);
                return;
            }

            // A null message from this task ends the command with nothing sent.
            var task = InviteMessage.CreateNpcPartyInviteMessage(characterId, 0, false);
            task.ContinueWithOnDispatcher(p =>
            {
                if (p.Result == null)
                {
                    TaskSource.SetResult(true);
                    return;
                }

                // Outside a quest the invite message is not sent. Instead the character is looked
                // up in the base container and made a friend if it is not one already.
                if (!UserDataManager.IsInQuest())
                {
                    var characterBase = DataContainer.DataContainerManager.CharacterBaseContainer.Get(characterId);

                    if(!characterBase.IsFriend)
                    {
                        //友達じゃない場合はフレンドに登録
                        InviteFriend(characterBase);
                    }
                    else
                    {
                        UserDataManager.MainView.LogView.AddMessage("既にフレンド登録しています。");
                    }
                    
                    TaskSource.SetResult(true);
                    return;
                }

                UserDataManager.QuestNotesClient.SendReplyMessage<string>(p.Result, result =>
                    {
                        if (string.IsNullOrEmpty(result))
                        {
                            UserDataManager.MainView.LogView.AddMessage("パーティーに追加できませんでした。");
                            TaskSource.SetResult(true);
                            return;
                        }

                        // A non-empty reply is a character id. TaskSource is passed through to the
                        // monitor's task for that id, so that task decides completion.
                        UserDataManager.ActionManager.CharacterLoadMonitor.CreateEmptyTask(result).PassThrough(TaskSource);
                    }, false);
            });

        }
    }
}

/*
 * Applies a CharacterDataMessage to local state. Invoke waits for the task from
 * CharacterLoadMonitor.WhenAll, and then InvokeAsync branches on Message.Type and writes
 * Message.Value into the matching field. The board-operator refresh and the event-position sync
 * run whether or not the sending character is found. Every other type needs the sender to be in
 * CharacterContainer and does nothing otherwise. Thumbnail, TempThumbnail and Image changes go
 * through DelaySet, so they apply only after the configured effect interval. Each branch tests a
 * different single type, so one message changes at most one group of fields.
 */
using System;
using System.Collections.Generic;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Message
{
    [ConsumerType(typeof(CharacterDataMessage))]
    public class CharacterDataMessageConsumer : MessageConsumerBase<CharacterDataMessage>
    {
        /// <summary>
        /// Schedules action through AsyncContext.Delay with a TimeSpan of ConfigData.EffectInterval
        /// milliseconds, so an interval of 500 becomes 0.5 s. DelaySet returns at once, so code
        /// after a DelaySet call runs before the action does.
        /// </summary>
        private void DelaySet(Action action)
        {
            // 一部の変更には時間がかかる場合があるため
            // エフェクトが終わってから反映するように
            UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(UserDataManager.ConfigData.EffectInterval))
                .ContinueWithOnDispatcher(p => { action(); });
        }

        /// <summary>
        /// All handling waits for the CharacterLoadMonitor.WhenAll task, so the CharacterContainer
        /// lookup in InvokeAsync only happens after that task completes.
        /// </summary>
        public override void Invoke()
        {
            UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll()
                .ContinueWithOnDispatcher(p =>
                {
                    InvokeAsync();
                });
        }

        private void InvokeAsync()
        {
            // These two types act on the local user's board operator and on the event syncer, not
            // on the sender's record. They sit before the lookup, so a null sender does not block
            // them.
            if (this.Message.Type == CharacterDataType.BoardNotifier)
            {
                UserDataManager.RefreshBoardOperator(UserDataManager.Character.Id);
            }
            if (this.Message.Type == CharacterDataType.EventPosition)
            {
                UserDataManager.EventManager.EventSyncer.Receive(this.Message.Value);
            }

            // The sender is looked up by FromCharacterId; a null result skips every type handled
            // below.
            var character = DataContainer.DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);

            if (character != null)
            {
                if (this.Message.Type == CharacterDataType.LoginStatus)
                {
                    // ToEnum converts the string value. The status goes to the sender's record
                    // and, when the local user has a friend entry with the same id, to that entry
                    // as well.
                    character.CharacterBase.PlayerCharacter.LoginStatus = this.Message.Value.ToEnum<LoginStatus>();
                    var friend = UserDataManager.Character.CharacterBase.PlayerCharacter.GetFriendCharacter(character.Id);
                    if (friend != null)
                    {
                        friend.CharacterBase.PlayerCharacter.LoginStatus = this.Message.Value.ToEnum<LoginStatus>();
                    }
                }
                if (this.Message.Type == CharacterDataType.OperateFor)
                {
                    character.OperateFor = this.Message.Value;
                }
                if (this.Message.Type == CharacterDataType.Thumbnail)
                {
                    // The empty check runs inside the delayed action, so a null or empty value
                    // leaves the face image as it was; otherwise the value goes through
                    // GetNoCacheUrl first.
                    DelaySet(() =>
                       {
                           if (!String.IsNullOrEmpty(this.Message.Value))
                           {
                               character.UpdateFaceImage(this.Message.Value.GetNoCacheUrl());
                           }
                       });
                }
                if (this.Message.Type == CharacterDataType.TempThumbnail)
                {
                    DelaySet(() =>
                    {
                        // Unlike Thumbnail, TempFaceImage takes the value as is, including null or
                        // empty.
                        character.TempFaceImage = this.Message.Value;
                    });
                }
                if (this.Message.Type == CharacterDataType.Image)
                {
                    DelaySet(() =>
                       {
                           if (!String.IsNullOrEmpty(this.Message.Value))
                           {
                               character.CharacterBase.Image = this.Message.Value.GetNoCacheUrl();
                           }
                       });
                    // From Image onward each branch returns early; since Type matches only one
                    // branch, these returns do not change which fields get set.
                    return;
                }
                if (this.Message.Type == CharacterDataType.Illustrator)
                {
                    character.CharacterBase.Illustrator = this.Message.Value;
                    return;
                }

                if (this.Message.Type == CharacterDataType.Description)
                {
                    character.CharacterBase.Description = this.Message.Value;
                    return;
                }
                if (this.Message.Type == CharacterDataType.Message)
                {
                    character.CharacterBase.Message = this.Message.Value;
                    return;
                }

                if (this.Message.Type == CharacterDataType.AI)
                {
                    // AIItems is reset to null whenever AI is replaced; AIReaction and AIDefault
                    // reset their own item fields in the same way.
                    character.CharacterBase.AI = this.Message.Value;
                    character.CharacterBase.AIItems = null;
                    return;
                }

                if (this.Message.Type == CharacterDataType.AIReaction)
                {
                    character.CharacterBase.AIReaction = this.Message.Value;
                    character.CharacterBase.AIItemsReaction = null;
                    return;
                }
                if (this.Message.Type == CharacterDataType.AIDefault)
                {
                    // A value prefixed with follow: is a follow instruction, not an AI default.
                    // Remove(0, 7) strips the seven-character prefix, so follow:abc gives target
                    // id abc. The follow link is added only when both the sender's and the
                    // target's board objects exist in the scene; otherwise nothing changes and
                    // AIDefault is left untouched.
                    if (this.Message.Value.StartsWith("follow:"))
                    {
                        //フォローの設定
                        var targetId = this.Message.Value.Remove(0, 7);
                        var target = UserDataManager.Scene.GetBoardObject(targetId);
                        var boardObject = UserDataManager.Scene.GetBoardObject(character.Id);

                        if (boardObject != null && target != null)
                        {
                            boardObject.Follow.Add(target);
                        }
                    }
                    else
                    {
                        character.CharacterBase.AIDefault = this.Message.Value;
                        character.CharacterBase.AIItemsDefault = null;
                    }
                    return;
                }
            }

        }
    }
}

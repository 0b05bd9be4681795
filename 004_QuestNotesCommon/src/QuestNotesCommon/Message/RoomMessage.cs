/*
 * Announces room creation, destruction and setting changes, and keeps UserDataManager.Rooms in
 * step with them. The consumer dispatches on Type. Change takes a found room out of the list,
 * updates it, logs for members and adds it back. Destroy removes the room if present. Create
 * builds a Room: for the owner it adds the owner's player, loads the room and only then lists it.
 * Other clients list it at once and log the creation. Password and OldOwnerId are not read here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ルーム通知
    /// </summary>
    public class RoomMessage : CallbackMessageBase
    {
        [DataMember]
        public RoomMessageType Type { get; set; }

        [DataMember]
        public string RoomId { get; set; }

        [DataMember]
        public string OldOwnerId { get; set; }

        [DataMember]
        public string OwnerId { get; set; }

        [DataMember]
        [ValueLength(50)]
        public string Name { get; set; }

        [DataMember]
        [ValueRange(20, 2)]
        public int MaxCount { get; set; }

        [DataMember]
        [ValueLength(50)]
        public string Password { get; set; }

        [DataMember]
        public bool HasPassword {get;set;}

        [DataMember]
        public bool IsSession { get; set; }

        public override string ToString()
        {
            return string.Format("[{0}] {1}", this.GetType().Name, this.Type);
        }
    }

    [ConsumerType(typeof(RoomMessage))]
    public class RoomMessageConsumer : MessageConsumerBase<RoomMessage>
    {
        public override void Invoke()
        {
            // RoomMessageType values other than these three do nothing.
            if (this.Message.Type == RoomMessageType.Create)
            {
                this.Create();
            }
            else if (this.Message.Type == RoomMessageType.Destroy)
            {
                this.Destroy();
            }
            else if (this.Message.Type == RoomMessageType.Change)
            {
                this.Change();
            }
        }

        private void Change()
        {
            // A room id not in the list makes Change a no-op.
            var room = UserDataManager.Rooms.Find(this.Message.RoomId);

            if (room != null)
            {
                // 設定を変更する為に一旦リストから外す
                UserDataManager.Rooms.Remove(room);

                // Only HasPassword, Name, OwnerId and MaxCount are updated. IsSession keeps its
                // old value.
                room.HasPassword = this.Message.HasPassword;
                room.Name = this.Message.Name;

                // Must be computed before OwnerId is overwritten on the next line, or it would
                // always be false.
                var isOwnerChanged = room.OwnerId != this.Message.OwnerId ? true : false;

                room.OwnerId = this.Message.OwnerId;
                room.MaxCount = this.Message.MaxCount;

                // 同じルームに参加している場合はログに書き込む
                if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null &&
                    UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Id == this.Message.RoomId)
                {
                    // When the new owner is not in the character container, the generic settings
                    // message is logged instead of the owner's name.
                    if (isOwnerChanged)
                    {
                        var newOwnerCharacter = DataContainer.DataContainerManager.CharacterContainer.Get(this.Message.OwnerId);
                        UserDataManager.MainView.LogView.AddMessage(newOwnerCharacter != null ? string.Format("ルームオーナーが{0}に変更されました。",newOwnerCharacter.Name) : "ルームの設定が変更されました。",null);
                    }
                    else
                    {
                        UserDataManager.MainView.LogView.AddMessage("ルームの設定が変更されました。", null);
                    }
                }

                // The room is added back whether or not a log line was written.
                UserDataManager.Rooms.Add(room);
            }
        }

        private void Destroy()
        {
            // 当時消滅したルームを切断
            var room = UserDataManager.Rooms.Find(this.Message.RoomId);

            if (room != null)
            {
                // Destroying an absent room is a no-op.
                UserDataManager.Rooms.Remove(room);
            }
        }

        private void Create()
        {
            var room = new Room();
            room.Id = this.Message.RoomId;
            room.Name = this.Message.Name;
            room.MaxCount = this.Message.MaxCount;
            room.HasPassword = this.Message.HasPassword;
            room.OwnerId = this.Message.OwnerId;
            room.IsSession = this.Message.IsSession;

            // The owner path adds its own player before loading. Other clients only list the room.
            if (this.Message.OwnerId == UserDataManager.Character.Id)
            {
                // オーナーなら入室
                // プレイヤー情報追加
                room.PlayerCharacter.Add(UserDataManager.Character.CharacterBase.PlayerCharacter);

                // ロード時にリストに追加する
                room.Load().ContinueWithOnDispatcher(p =>
                {
                    // Runs on the dispatcher after Load completes, so until then the owner's new
                    // room is neither listed nor set as its current Room.
                    UserDataManager.Rooms.Add(room);
                    UserDataManager.Character.CharacterBase.PlayerCharacter.Room = room;
                });
            }
            else
            {
                // Non-owners list the room at once, without loading it.
                UserDataManager.Rooms.Add(room);

                // ログ表示
                var message = string.Format("{0}がルーム[{1}]を作成しました。", room.OwnerCharacterName, room.Name);
                UserDataManager.MainView.LogView.AddMessage(message, null);
            }
        }
    }
}

/*
 * Handles an item being dropped onto the board. The message carries the dropping character, the
 * board item and a drop type. Its consumer caches the item, adds it to the local board and, when
 * the drop came from the local character, takes it out of that character's inventory.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace QuestNotesCommon.Message
{
    public class DropMessage : CallbackMessageBase
    {
        public DropMessage()
        {
            // New drop messages default to DropType.Object unless the sender sets another type.
            this.DropType = DropType.Object;
        }

        public const string StealConditionId = "steal";

        [DataMember]
        public string CharacterId { get; set; }

        [DataMember]
        public string TargetId { get; set; }


        [DataMember]
        public string SourceId { get; set; }


        [DataMember]
        public DropType DropType { get; set; }

        [DataMember]
        public BoardItem BoardItem { get; set; }



    }

    [ConsumerType(typeof(DropMessage))]
    public class DropMessageConsumer : MessageConsumerBase<DropMessage>
    {
        public override void Invoke()
        {
            // Copies the rarity flag onto the inner CharacterItem before it is cached, so the
            // container entry carries the same IsRare as the board item.
            Message.BoardItem.CharacterItem.IsRare = Message.BoardItem.IsRare;
            //キャラクターのボードを更新
            DataContainerManager.CharacterItemContainer.Set(this.Message.BoardItem.CharacterItem);
            Manager.UserDataManager.Character.Board.BoardItem.Add(Message.BoardItem);
            //キャラクターの所持アイテムを更新
            if (Message.CharacterId == Manager.UserDataManager.Character.Id)
            {
                // The inventory lookup uses BoardItem.Id; a miss leaves the inventory unchanged.
                var item = Manager.UserDataManager.Character.CharacterBase.CharacterItem.WithoutNull().Find(Message.BoardItem.Id);
                if (item != null)
                {
                    Manager.UserDataManager.Character.CharacterBase.CharacterItem.Remove(item);
                }
            }
        }

    }
}

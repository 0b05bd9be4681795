/*
 * Keeps the local inventory and board in step with item messages. The default Get type loads the
 * item and adds it to the inventory, and Delete removes it. Pick takes the item off the board,
 * then either gets it for the local character or logs which party member picked it up. Getting and
 * deleting also show the temp-data tutorials while a quest is running.
 */
using QuestNotesCommon.Attribute.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    public class ItemMessage:CallbackMessageBase
    {
        public ItemMessage()
        {
            // A message built without setting a type is treated as a Get.
            this.ItemMessageType = Message.ItemMessageType.Get;
        }

        [DataMember]
        [ValueLength(50)]
        public string TargetCharacterId { get; set; }

        [DataMember]
        [ValueLength(50)]
        public string CharacterItemId { get; set; }

        [DataMember]
        public ItemMessageType ItemMessageType { get; set; }
    }

    [ConsumerType(typeof(ItemMessage))]
    public class ItemMessageConsumer : MessageConsumerBase<ItemMessage>
    {
        public override void Invoke()
        {
            this.InvokeAsync();
        }

        private void InvokeAsync()
        {
            if (this.Message.ItemMessageType == ItemMessageType.Get)
            {
                this.GetItemAsync();
            }
            else if (this.Message.ItemMessageType == ItemMessageType.Delete)
            {
                this.DeleteItem();
            }
            else if (this.Message.ItemMessageType == ItemMessageType.Pick)
            {
                // The board entry is matched by its CharacterItem id and removed for every
                // receiver, before deciding who gets the item.
                var board = UserDataManager.Character.Board.BoardItem.Where(p => p.CharacterItem.Id == this.Message.CharacterItemId).FirstOrDefault();
                UserDataManager.Character.Board.BoardItem.Remove(board);

                if (Message.FromCharacterId == UserDataManager.Character.Id)
                {
                    this.GetItemAsync();
                }
                else if(UserDataManager.Character.Party != null)
                {
                    // Pickups by characters outside the local party are not logged.
                    var character = UserDataManager.Character.Party.Character.Find(Message.FromCharacterId);
                    if (character != null)
                    {
                        var item = DataContainerManager.CharacterItemContainer.Get(this.Message.CharacterItemId);
                        UserDataManager.MainView.LogView.AddMessage(String.Format("{0}が[{1}] を拾った。", character.Name, item.Name), item);
                    }
                }
            }
        }

        private void DeleteItem()
        {
            // An id not in the inventory does nothing, with no log line.
            var item = UserDataManager.Character.CharacterBase.CharacterItem.Find(this.Message.CharacterItemId);
            if (item != null)
            {
                UserDataManager.Character.CharacterBase.CharacterItem.Remove(item);
                // The item's name for the log comes through the IDetailData interface.
                var entity = ((IDetailData)item);
                UserDataManager.MainView.LogView.AddMessage("[" + entity.Name + "] を失った。", item);
				if (UserDataManager.IsInQuest())
				{
					//アイテム捨てたらコンプリート
					Utility.TutorialUtility.ShowTutorial(Enums.TutorialType.TempDelete);
				}
            }
        }

        private void GetItemAsync()
        {
             // Gets the item from the container or loads it, and finishes on the dispatcher; a
             // null result ends without changes.
             DataContainerManager.CharacterItemContainer.GetOrLoadAsync(this.Message.CharacterItemId).ContinueWithOnDispatcher(p =>
             {
                 if (p.Result == null)
                 {
                     return;
                 }
                 var item = p.Result;
                 // The detail view opens only when the config allows it for this item, and it is
                 // not awaited.
                 if (UserDataManager.ConfigData.IsShowDetailView(item))
                 {
                     Dependency.DependencyUtility.Current.ShowAutoClosableDetailViewTaskAsync(item);
                 }
                 var entity = ((IDetailData)item);
                 Manager.UserDataManager.MainView.LogView.AddMessage("[" + entity.Name + "] を手に入れた。", item);
                 // The item is flagged new and its temp-delete flag cleared before it joins the
                 // inventory.
                 item.IsNew = true;
                 item.IsTempDelete = false;
                 UserDataManager.Character.CharacterBase.CharacterItem.Add(item);

				 if (UserDataManager.IsInQuest())
				 {
					 //アイテム返ってきたらコンプリート
					 Utility.TutorialUtility.ShowTutorial(Enums.TutorialType.TempData); 
				 }

             });
        }
    }
}

/*
 * Applies a temporary data change to the character named by TargetCharacterId. The item is loaded
 * first. Only after that, on the dispatcher, is it written into the character's temp data, logged,
 * and followed by a revision refresh. For a temporary equip, the loaded item is put back in the
 * player's own item list when the target is the player. The equip change is signalled for any
 * target.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// テンポラリーデータを更新する通知です。
	/// </summary>
	public class UpdateTempDataMessage : CallbackMessageBase
	{
		[DataMember]
		public string TargetCharacterId { get; set; }


		[DataMember]
		public TempDataItemBase TempDataItem { get; set; }
	}

	/// <summary>
	/// メッセージを受信して処理を行います。
	/// </summary>
	[ConsumerType(typeof(UpdateTempDataMessage))]
	public class UpdateTempDataMessageConsumer : MessageConsumerBase<UpdateTempDataMessage>
	{
		public override void Invoke()
		{
			var character = DataContainerManager.CharacterContainer.Get(Message.TargetCharacterId);
			if (character == null)
			{
				return;
			}

			this.Message.TempDataItem.Load().ContinueWithOnDispatcher(p =>
			{
			    character.TempData.Update(this.Message.TempDataItem);
			    if (this.Message.TempDataItem is TempEquip)
			    {
			        var tempEquip = this.Message.TempDataItem as TempEquip;
			        // The load result is taken as the item; a result of any other type skips the
			        // item-list step.
			        var item = p.Result as CharacterItem;
			        if (item != null && character.Id == UserDataManager.Character.Id) // 装備は自キャラクターのみ
			        {
			            item.IsTempDelete = false;
			            if (!UserDataManager.Character.CharacterBase.CharacterItem.Contains(item))
			            {
			                UserDataManager.Character.CharacterBase.CharacterItem.Add(item);
			            }
			        }
			        character.Equip.OnEquipChanged(tempEquip.EquipPosition, tempEquip.CharacterItemId);
			    }
			    this.Message.TempDataItem.ShowLog(character);
			    character.RefreshRevision();
			});
		}
	}
}

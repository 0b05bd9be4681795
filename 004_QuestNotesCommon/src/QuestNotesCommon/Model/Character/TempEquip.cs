/*
 * A temp slot assignment: a CharacterItem id, where null or empty means the slot is empty, plus
 * the position it applies to. It can log itself and load its item.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Character
{
	public class TempEquip : TempDataItemBase
	{
		[DataMember]
		public string CharacterItemId
		{
			get;
			set;
		}
		[DataMember]
		public QuestNotesCommon.Message.EquipPositions EquipPosition
		{
			get;
			set;
		}
		public override void ShowLog(QuestNotesCommon.Model.Entity.Character character)
		{
			// With no id, null is passed on, so ShowMessage logs an unequip.
			CharacterItem characterItem = null;
			if (!string.IsNullOrEmpty(this.CharacterItemId))
			{
				characterItem = DataContainerManager.CharacterItemContainer.Get(this.CharacterItemId);
			}
			character.Equip.ShowMessage(characterItem, this.EquipPosition);
		}
		public override Task<IDetailData> Load()
		{
			if (string.IsNullOrEmpty(this.CharacterItemId))
			{
                return TaskUtility.AsTask((IDetailData)null);
			}
			// When the container finds nothing for an id starting with "local:", a level-1
			// placeholder item using that id is cached and returned. Otherwise the loaded result,
			// possibly null, is returned.
			return DataContainerManager.CharacterItemContainer.GetOrLoadAsync(this.CharacterItemId).ContinueWith<IDetailData>(delegate(Task<CharacterItem> p)
			{
				if (p.Result == null && this.CharacterItemId.StartsWith("local:"))
				{
					CharacterItem characterItem = new CharacterItem
					{
						LocalSourceId = this.CharacterItemId,
						Id = this.CharacterItemId,
						Level = 1
					};
					DataContainerManager.CharacterItemContainer.Set(characterItem);
					return characterItem;
				}
				return p.Result;
			});
		}
	}
}

/*
 * Maps a character's equipment slots onto the CharacterBase equip fields, raises EquipChanged on
 * each write and turns a player's equip request into messages for the client. Reads go through
 * GetEquipIds, where a TempEquip entry in the character's TempData overrides the stored field for
 * that slot. Writes go through Equip, which changes only the CharacterBase fields. UpdateEquip
 * does not change the main slot itself: it clears conflicting slots locally and sends an
 * UpdateTempDataMessage while in a quest, or an EquipMessage otherwise. ShowMessage and the
 * in-quest message path read _character, so they need an instance built from a Character.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Model.Character
{
	public class Equipment
	{
		private CharacterBase _characterBase;
		/// <summary>
		/// Stays null when the instance is built from a bare CharacterBase, and then no temp
		/// equipment is consulted.
		/// </summary>
		private QuestNotesCommon.Model.Entity.Character _character;
		public event EventHandler<EquipChangeEventArg> EquipChanged;
		public virtual void OnEquipChanged(EquipPositions position, string id)
		{
			if (this.EquipChanged != null)
			{
				this.EquipChanged(this, new EquipChangeEventArg(position, id));
			}
		}
		/// <summary>
		/// Keeps the Character as well as its CharacterBase, so temp data, names and party checks
		/// are available.
		/// </summary>
		public Equipment(QuestNotesCommon.Model.Entity.Character character)
		{
			this._characterBase = character.CharacterBase;
			this._character = character;
		}
		public Equipment(CharacterBase characterBase)
		{
			this._characterBase = characterBase;
		}
		/// <summary>
		/// Resolves the slot's id through GetEquips, so a temp override is used when one exists.
		/// </summary>
		public CharacterItem GetEquipItem(EquipPositions position)
		{
			return this.GetEquips().Where(p => p.Item1 == position).First().Item2;
		}
		/// <summary>
		/// Looks through the slots in GetEquipIds order and clears the first one holding the id. It
		/// returns that slot, or null when no slot holds it. No message is sent.
		/// </summary>
		public EquipPositions? UnequipByCharacterItemId(string characterItemId)
		{
			Tuple<EquipPositions, string> tuple = (from p in this.GetEquipIds()
			where p.Item2 == characterItemId
			select p).FirstOrDefault();
			if (tuple != null)
			{
				this.Unequip(tuple.Item1);
				return new EquipPositions?(tuple.Item1);
			}
			return null;
		}
		public void Unequip(EquipPositions position)
		{
			this.Equip(null, position);
		}
		private bool IsRequiredShowMessage()
		{
			// Logs only when the character is in the current user character's party, or when
			// UserDataManager reports an active scene.
			return UserDataManager.Character.IsSamePartyWith(this._character.Id) || UserDataManager.IsActiveScene;
		}
		/// <summary>
		/// Writes an equip line naming the character, the slot text and the item, or an unequip
		/// line when item is null.
		/// </summary>
		public void ShowMessage(CharacterItem item, EquipPositions position)
		{
			if (this.IsRequiredShowMessage())
			{
				if (item != null)
				{
					UserDataManager.MainView.LogView.AddMessage(string.Format("{0}が[{1}]に[{2}]を装備しました。", this._character.Name, position.GetText(null), ((IDetailData)item).Name), item);
					return;
				}
				UserDataManager.MainView.LogView.AddMessage(string.Format("{0}が[{1}]の装備を解除しました。", this._character.Name, position.GetText(null)), null);
			}
		}
		/// <summary>
		/// ProtectiveHead writes EquipProtective2 and ProtectiveFoot writes EquipProtective3. A
		/// position not listed changes no field.
		/// </summary>
		public void Equip(string id, EquipPositions position)
		{
			if (position == EquipPositions.Left)
			{
				this._characterBase.EquipLeft = id;
			}
			else if (position == EquipPositions.Protective)
			{
				this._characterBase.EquipProtective = id;
			}
			else if (position == EquipPositions.ProtectiveFoot)
			{
				this._characterBase.EquipProtective3 = id;
			}
			else if (position == EquipPositions.ProtectiveHead)
			{
				this._characterBase.EquipProtective2 = id;
			}
			else if (position == EquipPositions.Right)
			{
				this._characterBase.EquipRight = id;
			}
			else if (position == EquipPositions.Sub)
			{
				this._characterBase.EquipSub = id;
			}
			else if (position == EquipPositions.Sub2)
			{
				this._characterBase.EquipSub2 = id;
			}
			else if (position == EquipPositions.Sub3)
			{
				this._characterBase.EquipSub3 = id;
			}
			// Raised after the write, and also when id is null (an unequip) or no field matched.
			this.OnEquipChanged(position, id);
		}
		/// <summary>
		/// Checks only SizeType, not IsWeapon, so a large non-weapon item in either hand also
		/// returns true.
		/// </summary>
		public bool HasLargeWeapon()
		{
			CharacterItem equipItem = this.GetEquipItem(EquipPositions.Right);
			CharacterItem equipItem2 = this.GetEquipItem(EquipPositions.Left);
			return (equipItem != null && equipItem.Item.SizeType == SizeType.L) || (equipItem2 != null && equipItem2.Item.SizeType == SizeType.L);
		}
		/// <summary>
		/// The right hand takes precedence; for example, a weapon in both hands yields the Right
		/// item's ItemType.
		/// </summary>
		public ItemType GetWeaponType()
		{
			CharacterItem equipItem = this.GetEquipItem(EquipPositions.Right);
			CharacterItem equipItem2 = this.GetEquipItem(EquipPositions.Left);
			if (equipItem != null && equipItem.Item.IsWeapon)
			{
				return equipItem.Item.ItemType;
			}
			if (equipItem2 != null && equipItem2.Item.IsWeapon)
			{
				return equipItem2.Item.ItemType;
			}
			return ItemType.None;
		}
		private IEnumerable<Tuple<EquipPositions, CharacterItem>> GetEquips()
		{
			return from p in this.GetEquipIds()
			select new Tuple<EquipPositions, CharacterItem>(p.Item1, DataContainerManager.CharacterItemContainer.Get(p.Item2));
		}
		/// <summary>
		/// Returns null when there is no Character or no TempData, so the stored CharacterBase
		/// value is used.
		/// </summary>
		private TempEquip GetTempEquip(EquipPositions position)
		{
			if (this._character != null && this._character.TempData != null)
			{
				return this._character.TempData.TempEquipList.Where(p => p.EquipPosition == position).FirstOrDefault();
			}
			return null;
		}
		/// <summary>
		/// A temp entry wins even when its CharacterItemId is null. For example, an in-quest
		/// unequip of Right hides EquipRight while the field keeps its id.
		/// </summary>
		private Tuple<EquipPositions, string> GetTempOrDefault(EquipPositions position, string defaultId)
		{
			TempEquip tempEquip = this.GetTempEquip(position);
			if (tempEquip != null)
			{
				return new Tuple<EquipPositions, string>(position, tempEquip.CharacterItemId);
			}
			return new Tuple<EquipPositions, string>(position, defaultId);
		}
		public string GetEquipId(EquipPositions position)
		{
			return (from p in this.GetEquipIds()
			where p.Item1 == position
			select p.Item2).FirstOrDefault();
		}
		/// <summary>
		/// Lazily yields all eight slots in a fixed order (Right, Left, head, body, foot, Sub,
		/// Sub2, Sub3) and re-reads the fields on each enumeration. Empty slots are included, with
		/// a null or empty id.
		/// </summary>
		public IEnumerable<Tuple<EquipPositions, string>> GetEquipIds()
		{
			yield return this.GetTempOrDefault(EquipPositions.Right, this._characterBase.EquipRight);
			yield return this.GetTempOrDefault(EquipPositions.Left, this._characterBase.EquipLeft);
			yield return this.GetTempOrDefault(EquipPositions.ProtectiveHead, this._characterBase.EquipProtective2);
			yield return this.GetTempOrDefault(EquipPositions.Protective, this._characterBase.EquipProtective);
			yield return this.GetTempOrDefault(EquipPositions.ProtectiveFoot, this._characterBase.EquipProtective3);
			yield return this.GetTempOrDefault(EquipPositions.Sub, this._characterBase.EquipSub);
			yield return this.GetTempOrDefault(EquipPositions.Sub2, this._characterBase.EquipSub2);
			yield return this.GetTempOrDefault(EquipPositions.Sub3, this._characterBase.EquipSub3);
			yield break;
		}
		public IEnumerable<string> GetEquippedItemId()
		{
			return from p in this.GetEquipIds()
			select p.Item2 into p
			where !string.IsNullOrEmpty(p)
			select p;
		}
		public IEnumerable<CharacterItem> GetEquippedItems()
		{
			return from p in this.GetEquips()
			where p.Item2 != null
			select p.Item2;
		}
		/// <summary>
		/// Clears every other slot holding a different CharacterItem with the same base Item.Id.
		/// For example, a second copy of one sword is removed, while the very same item is left in
		/// place.
		/// </summary>
		private void UnequipSameBaseItem(CharacterItem characterItem)
		{
			IEnumerable<Tuple<EquipPositions, CharacterItem>> sameBaseItems = from p in this.GetEquips()
			where p.Item2 != null
			where p.Item2.Id != characterItem.Id && p.Item2.Item.Id == characterItem.Item.Id
			select p;
			foreach (Tuple<EquipPositions, CharacterItem> current in sameBaseItems)
			{
				this.Unequip(current.Item1);
				this.SendUnequipMessage(current.Item1);
			}
		}
		/// <summary>
		/// Clears the opposite hand when it holds anything and either the incoming or the held item
		/// has SizeType L.
		/// </summary>
		private void UnequipLargeSizeItem(CharacterItem item, EquipPositions oppositePosition)
		{
			CharacterItem equipItem = this.GetEquipItem(oppositePosition);
			if (equipItem != null && (item.Item.SizeType == SizeType.L || equipItem.Item.SizeType == SizeType.L))
			{
				this.Unequip(oppositePosition);
				this.SendUnequipMessage(oppositePosition);
			}
		}
		private void SendUnequipMessage(EquipPositions position)
		{
			this.SendEquipMessage(position, null);
		}
		/// <summary>
		/// Inside a quest the change goes out as a TempEquip keyed by the Character id. Otherwise
		/// an EquipMessage keyed by the CharacterBase id is sent. A null itemId means unequip.
		/// </summary>
		private void SendEquipMessage(EquipPositions position, string itemId)
		{
			if (UserDataManager.IsInQuest())
			{
				UpdateTempDataMessage updateTempDataMessage = new UpdateTempDataMessage();
				updateTempDataMessage.TempDataItem = new TempEquip
				{
					CharacterItemId = itemId,
					EquipPosition = position
				};
				updateTempDataMessage.TargetCharacterId = this._character.Id;
				UserDataManager.QuestNotesClient.SendMessage(updateTempDataMessage, false);
				return;
			}
			EquipMessage equipMessage = new EquipMessage();
			equipMessage.TargetCharacterId = this._characterBase.Id;
			equipMessage.EquipPosition = position;
			equipMessage.CharacterItemId = itemId;
			UserDataManager.QuestNotesClient.SendMessage(equipMessage, true);
		}
		/// <summary>
		/// Allows only one weapon across the two hands; re-equipping the same item is not counted
		/// as a conflict.
		/// </summary>
		private void UnequipOppositeWeapon(CharacterItem item, EquipPositions oppositePosition)
		{
			CharacterItem equipItem = this.GetEquipItem(oppositePosition);
			if (item.Item.IsWeapon && equipItem != null && item.Id != equipItem.Id && equipItem.Item.IsWeapon)
			{
				this.Unequip(oppositePosition);
				this.SendUnequipMessage(oppositePosition);
			}
		}
		/// <summary>
		/// Only Left and Right have an opposite hand. The weapon check runs before the size check.
		/// </summary>
		private void UnequipoOppositeItem(CharacterItem item, EquipPositions equipPosition)
		{
			if (equipPosition == EquipPositions.Left)
			{
				this.UnequipOppositeWeapon(item, EquipPositions.Right);
				this.UnequipLargeSizeItem(item, EquipPositions.Right);
			}
			if (equipPosition == EquipPositions.Right)
			{
				this.UnequipOppositeWeapon(item, EquipPositions.Left);
				this.UnequipLargeSizeItem(item, EquipPositions.Left);
			}
		}
		/// <summary>
		/// Conflicts are cleared and their unequip messages are sent before the equip message. A
		/// null item just sends an unequip message for the slot.
		/// </summary>
		public void UpdateEquip(EquipPositions position, CharacterItem characterItem)
		{
			if (characterItem != null)
			{
				this.UnequipSameBaseItem(characterItem);
				this.UnequipoOppositeItem(characterItem, position);
				this.SendEquipMessage(position, characterItem.Id);
				return;
			}
			this.SendUnequipMessage(position);
		}
	}
}

/*
 * Checks what a character has equipped. IsTriggeredActual picks the character and collects the
 * items in the slots chosen by Position through GetItems. It drops nulls and then applies one of
 * four tests chosen by EquipType: a nested item trigger with a count, item type, item id, or item
 * series with a count. ToString builds the matching description from the same settings and looks
 * up display names in the data containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Message;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Trigger
{
	[Header("装備")]
	[Description("装備しているアイテムで判定します。")]
	public class EquipTrigger : CharacterTriggerBase
	{
		[Description("装備指定の種類を指定します。")]
		[Header("タイプ")]
		public EquipTrigeerType EquipType { get; set; }

		[Header("位置")]
		[Description("装備の位置。")]
		public EquipTriggerPositions Position { get; set; }

		/// <summary>
		/// Minimum number of matching items for the Trigger and series modes. The Type and Id modes
		/// ignore it.
		/// </summary>
		[Header("個数")]
		[Description("シリーズの個数を指定します。")]
		public int Count {get; set;}

		[Header("条件")]
		[Description("アイテムの条件を指定します。")]
		public ItemTrigger Trigger { get; set; }

        [Description("どの種類の装備で判定するか選択します。")]
        [Header("装備品の種類")]
        [Browsable(false)]
        public ItemType Type{get; set;}

        [Description("対象とするIDを設定できます。")]
        [Header("ID")]
        [Browsable(false)]
        public string ItemId { get; set; }

		public EquipTrigger()
		{
			Count = 1;
			EquipType = EquipTrigeerType.Type;
			Position = EquipTriggerPositions.None;
		}

		/// <summary>
		/// Yields the items at the positions chosen by Position, and None yields every equipped
		/// item. If one hand is empty, an L-size item in the other hand is used instead, so a
		/// two-handed item counts for both hands. With RightOrLeft, such an item is yielded twice.
		/// Sub slots and protective slots can yield null when empty, so the caller passes the
		/// result through WithoutNull.
		/// </summary>
		private IEnumerable<CharacterItem> GetItems(Character character)
		{
			if (Position == EquipTriggerPositions.None) {
                foreach (var item in character.Equip.GetEquippedItems())
                {
                    yield return item;
                }
				yield break;
			}

			if (Position == EquipTriggerPositions.Left || Position == EquipTriggerPositions.RightOrLeft) {
				var item = character.Equip.GetEquipItem(EquipPositions.Left);
				if (item == null) {
					var right = character.Equip.GetEquipItem(EquipPositions.Right);
                    if (right != null && right.Item.SizeType == SizeType.L)
                    {
						yield return right;
					}
				} else {
					yield return item;
				}
			}

			if (Position == EquipTriggerPositions.Right || Position == EquipTriggerPositions.RightOrLeft) {
				var item = character.Equip.GetEquipItem(EquipPositions.Right);
				if (item == null) {
					var left = character.Equip.GetEquipItem(EquipPositions.Left);
					if (left != null && left.Item.SizeType == SizeType.L) {
						yield return left;
					}
				} else {
					yield return item;
				}
			}

			if (Position == EquipTriggerPositions.Sub || Position == EquipTriggerPositions.Subs) {
				yield return character.Equip.GetEquipItem(EquipPositions.Sub);
			}

			if (Position == EquipTriggerPositions.Sub2 || Position == EquipTriggerPositions.Subs) {
				yield return character.Equip.GetEquipItem(EquipPositions.Sub2);
			}

			if (Position == EquipTriggerPositions.Sub3 || Position == EquipTriggerPositions.Subs) {
				yield return character.Equip.GetEquipItem(EquipPositions.Sub3);
			}

			if (Position == EquipTriggerPositions.Protective) {
				yield return character.Equip.GetEquipItem (EquipPositions.Protective);
			}
			if (Position == EquipTriggerPositions.ProtectiveFoot) {
				yield return character.Equip.GetEquipItem (EquipPositions.ProtectiveFoot);
			}
			if (Position == EquipTriggerPositions.ProtectiveHead) {
				yield return character.Equip.GetEquipItem (EquipPositions.ProtectiveHead);
			}
		}

		/// <summary>
		/// In counter mode the multi-slot positions use fixed counts instead of Count: 8 for None,
		/// 2 for RightOrLeft and 3 for Subs.
		/// </summary>
		private int GetCount()
		{
			if (IsCounterTrigger) {
                if (Position == EquipTriggerPositions.None)
                {
					return 8;
				}
				if (Position == EquipTriggerPositions.RightOrLeft) {
					return 2;
				}
				if (Position == EquipTriggerPositions.Subs) {
					return 3;
				}
			}
			return Count;
		}

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			var character = this.GetCharacterOrDefault(context.Invoker, context.Actor);
            if (character != null)
            {
                IEnumerable<CharacterItem> items = this.GetItems(character).WithoutNull();
                if (EquipType == EquipTrigeerType.Trigger)
                {
					// Each candidate's id is written into the shared nested trigger's Reference
					// before it is evaluated, so afterwards the trigger holds the last item
					// checked. A null Trigger accepts every item, which turns the test into "at
					// least N items equipped".
					return items.Where(p =>
					{
						if (Trigger == null) {
							return true;
						}
						Trigger.Reference.CharacterItemId = (VariableProperty<string>)p.Id;
						return Trigger.IsTriggered(context);
					}).Count() >= GetCount();
				}
                if (EquipType == EquipTrigeerType.Type)
                {
					// A single match is enough here, and Count is not consulted.
					return items.Where(p => p.Item.ItemType == this.Type).Any();
				}
                if (EquipType == EquipTrigeerType.Id)
                {
					return items.Where(p =>
                    {
                        return p.Item.Id == ItemId || p.Id == ItemId;
                    }).Any();
				}
                // Any remaining mode is the series test. It compares with Count directly rather
                // than GetCount, so counter mode does not change the threshold.
                return items.Where(p => p.ItemSeries != null && p.ItemSeries.Id == this.ItemId).Count() >= this.Count;
			}
			return false;
		}

		/// <summary>
		/// Returns an empty string for None, otherwise the position label followed by the particle
		/// "に".
		/// </summary>
		private string GetPositionText()
		{
			if (Position == EquipTriggerPositions.None) {
				return "";
			}
			return LabelAttribute.GetText(Position) + "に";
		}

		/// <summary>
		/// A count of 1 is left out of the text; Count 3 gives "3つ以上".
		/// </summary>
		private string GetCountText()
		{
			if (Count == 1) {
				return "";
			}
			return string.Format("{0}つ以上", Count);
		}

        public override string ToString()
		{
			if (EquipType == EquipTrigeerType.Trigger) {
				if (Trigger == null) {
					return string.Format("{0}{1}{2}装備を{3}場合", GetStringPrefix("が"), GetCountText(), GetPositionText(), GetConnectString("している"));
				}
				if (Trigger.Reference.Type == CharacterItemVariableType.ItemType) {
					var itemType = LabelAttribute.GetText(EnumUtility.ToEnum<ItemType>(Trigger.Value.Value));
					return string.Format("{0}{1}{2}を装備{3}場合",GetStringPrefix("が"), GetPositionText(), itemType, GetConnectString("している"));
				}
				// The nested trigger's own description is reused without its first five characters
				// and without "場合", then embedded in the equip sentence.
				var ret = Trigger.ToString();
				ret = ret.Remove(0,5).Replace("場合", "");
				return string.Format("{0}{1}装備を{2}{3}{4}場合", GetStringPrefix("が"), ret, GetCountText(), GetPositionText(), GetConnectString("している"));
			}
			if (EquipType == EquipTrigeerType.Series) {
				// Shows the series name when the container has it and falls back to the raw id
				// otherwise. The Id branch below does the same for items.
				var item = DataContainerManager.ItemSeriesContainer.Get(ItemId);
				if (item != null) {
					var name = "[" + item.Name + "～]";
					return string.Format("{0}{1}を{2}装備{3}場合", GetStringPrefix("が"), name, GetCountText(), GetConnectString("している"));
				} else {
					var name = "[シリーズID：" + ItemId + "]";
					return string.Format("{0}{1}を{2}装備{3}場合", GetStringPrefix("が"), name, GetCountText(), GetConnectString("している"));
				}
			}
			if (EquipType == EquipTrigeerType.Id)
            {
				IDetailData item = DataContainerManager.CharacterItemContainer.Get(ItemId);
				if (item != null)
                {
                    return string.Format("{0}{1}[{2}]を装備{3}場合", GetStringPrefix("が"), GetPositionText(), item.Name, GetConnectString("している"));
				} else {
					return string.Format("{0}{1}[ID:{2}]を装備{3}場合", GetStringPrefix("が"), GetPositionText(), ItemId, GetConnectString("している"));
				}
			}
			// The Type mode, and any value not handled above, ends up in this item-type sentence.
			return string.Format("{0}{1}{2}を装備{3}場合", GetStringPrefix("が"), GetPositionText(), LabelAttribute.GetText<ItemType>(Type), GetConnectString("している"));
		}
	}
}

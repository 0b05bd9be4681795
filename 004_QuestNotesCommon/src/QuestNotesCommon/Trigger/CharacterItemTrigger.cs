/*
 * Checks whether a character holds at least one item that satisfies an embedded ItemTrigger,
 * running that item check once per held item. The character comes from
 * CharacterTriggerBase.GetCharacterOrDefault. For characters that need bridging, the check is
 * cloned, its references are resolved with the current invoker, and the copy is handed to the base
 * class bridge.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Model.Effect;
using System;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Trigger
{
	[Header("所持アイテム")]
	[Description("キャラクターが所持しているアイテムで判定します。")]
	public class CharacterItemTrigger : CharacterTriggerBase
	{
		public CharacterItemTrigger()
		{
			ItemTrigger = new ItemTrigger();
		}
		public ItemTrigger ItemTrigger
		{
			get;
			set;
		}
		protected override TriggerBase OnBridge(EventInvoker invoker)
		{
			CharacterItemTrigger character = this.Clone<CharacterItemTrigger>();
			character.ItemTrigger.FixReferenceValue(invoker);
			return character;
		}
		public override EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.Command | EditableTimingType.CanNest;
			}
		}
		/// <summary>
		/// False when no user character is loaded. Otherwise bridging is needed only for an
		/// original, non-party character other than the user's own.
		/// </summary>
		protected override bool IsRequiredToBridge(Character character)
		{
			if (UserDataManager.Character == null) // プレイヤーが利用している場合
				return false;
			return character.Id != UserDataManager.Character.Id
				&& character.IsOriginal
				&& !character.IsPartyMember;
		}
		protected override bool IsTriggeredActual(TriggerContext context)
		{
			Character character = GetCharacterOrDefault(context.Invoker, context.Actor);
			// Each held item's id is written into the shared ItemTrigger.Reference, and the first
			// match returns true. The last id tried stays there afterwards. A character with no
			// items gives false.
			foreach (var item in character.CharacterBase.CharacterItem) {
				ItemTrigger.Reference.CharacterItemId = item.Id;
				if (ItemTrigger.IsTriggered(context)) {
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			// With an EffectTrigger the text names the effect; otherwise it names the reference
			// type label and the compared Value.
			if (ItemTrigger.EffectTrigger != null) {
				return string.Format("{0}{1}のアイテムを所持{2}場合", GetStringPrefix("が"), ItemTrigger.EffectTrigger.ToString(), GetConnectString("する"));
			} else {
				string tag = LabelAttribute.GetText(ItemTrigger.Reference.Type);
				return string.Format("{0}{1}が{2}のアイテムを所持{3}場合", GetStringPrefix("が"), tag, ItemTrigger.Value, GetConnectString("する"));
			}
		}
	}
}

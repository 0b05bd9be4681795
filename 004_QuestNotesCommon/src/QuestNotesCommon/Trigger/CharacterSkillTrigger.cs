/*
 * Checks whether a character has at least one skill in SkillList that satisfies an embedded
 * SkillTrigger, trying each skill in turn. The character comes from
 * CharacterTriggerBase.GetCharacterOrDefault. When bridging is required, a clone with references
 * resolved against the current invoker is what gets sent.
 */
using System.Collections.Generic;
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
	[Header("所持スキル")]
	[Description("キャラクターが所持しているスキルで判定します。")]
	public class CharacterSkillTrigger : CharacterTriggerBase
	{
		public CharacterSkillTrigger()
		{
			SkillTrigger = new SkillTrigger();
		}

		public override EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.Command | EditableTimingType.CanNest;
			}
		}
		public SkillTrigger SkillTrigger
		{
			get;
			set;
		}
		/// <summary>
		/// False when no user character is loaded. Otherwise true only for an original, non-party
		/// character whose id differs from the user's character.
		/// </summary>
		protected override bool IsRequiredToBridge(Character character)
		{
			if (UserDataManager.Character == null) // プレイヤーが利用している場合
				return false;
			return character.Id != UserDataManager.Character.Id
				&& character.IsOriginal
				&& !character.IsPartyMember;
		}
		/// <summary>
		/// FixReferenceValue runs on the clone, so this instance keeps its invoker-dependent
		/// values.
		/// </summary>
		protected override TriggerBase OnBridge(EventInvoker invoker)
		{
			CharacterSkillTrigger character = this.Clone<CharacterSkillTrigger>();
			character.SkillTrigger.FixReferenceValue(invoker);
			return character;
		}
		protected override bool IsTriggeredActual(TriggerContext context)
		{
			Character character = GetCharacterOrDefault(context.Invoker, context.Actor);
			// Each skill id is written into SkillTrigger.Reference before that skill is tested,
			// and it stays there after a match or after the loop ends. An empty list gives false.
			foreach (var skill in character.SkillList.List) {
				SkillTrigger.Reference.CharacterSkillId = skill.Id;
				if (SkillTrigger.IsTriggered(context)) {
					return true;
				}
			}
			return false;
		}
		public override string ToString()
		{
			// With an EffectTrigger the effect text is used; otherwise the reference type label
			// and SkillTrigger.Value.
			if (SkillTrigger.EffectTrigger != null) {
				return string.Format("{0}{1}のスキルを所持{2}場合", GetStringPrefix("が"), SkillTrigger.EffectTrigger.ToString(), GetConnectString("する"));
			} else {
				string tag = LabelAttribute.GetText(SkillTrigger.Reference.Type);
				return string.Format("{0}{1}が{2}のスキルを所持{3}場合", GetStringPrefix("が"), tag, SkillTrigger.Value, GetConnectString("する"));
			}
		}
	}
}

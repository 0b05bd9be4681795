/*
 * Evaluates a nested trigger against one action. ActionTriggerType picks which character or data
 * from that action the nested Trigger is tested against, and ToString turns the pair into a
 * Japanese condition phrase. IsTriggeredActual supplies context.ActionData, and IsTriggerActual
 * dispatches on the type. The character-based modes build a new TriggerContext whose Actor is the
 * chosen character, while the rest of the context carries over. The skill and item modes write the
 * action's effectable id into the nested trigger's Reference before evaluating it, so that nested
 * object is changed on every check. Revision is pushed into the nested trigger before each
 * evaluation and before each rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Trigger
{
	[Description("自身のアクションによって判定します。")]
	[Header("アクション")]
	public class ActionTrigger : TriggerBase
	{
		[Header("タイプ")]
		[Description("どの対象にするかを設定します。")]
		public ActionTriggerType ActionTriggerType
		{
			get;
			set;
		}
		[Header("トリガー")]
		[Description("判定するためのトリガーを設定します。")]
		public TriggerBase Trigger
		{
			get;
			set;
		}
		/// <summary>
		/// Target is the default mode, so a new trigger tests the action's target character.
		/// </summary>
		public ActionTrigger()
		{
			ActionTriggerType = ActionTriggerType.Target;
		}
		public override EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.Reaction | EditableTimingType.Action | EditableTimingType.Passive | EditableTimingType.NotNest;
			}
		}
		protected override bool IsTriggeredActual(TriggerContext context)
		{
			return context.ActionData != null && IsTriggerActual(context.ActionData, context);
		}
		/// <summary>
		/// Shared with TargetActionTrigger, which passes TargetActionData instead of ActionData.
		/// Returns false when no branch matches the type. Each branch also returns false when
		/// Trigger is null or is not the trigger class that branch needs.
		/// </summary>
		protected bool IsTriggerActual(IActionData actionData, TriggerContext context)
		{
			if (Trigger != null) {
				Trigger.ApplyRevision(Revision);
			}

			if (ActionTriggerType == ActionTriggerType.Target) {
				return IsTriggerTargetCharacter(actionData, context);
			} else if (ActionTriggerType == ActionTriggerType.Actor) {
				return IsTriggerActor(actionData, context);
			} else if (ActionTriggerType == ActionTriggerType.EffetTarget) {
				// EffetTarget and AttachedBy ignore actionData and read their character ids from
				// context.EffectData; without EffectData they return false.
				return IsTriggerEffectTarget(context);
			} else if (ActionTriggerType == ActionTriggerType.AttachedBy) {
				return IsTriggerAttachedBy(context);
			} else if (ActionTriggerType == ActionTriggerType.Skill) {
				return IsTriggerSkillReference(actionData, context);
			} else if (ActionTriggerType == ActionTriggerType.Item) {
				return IsTriggerItemReference(actionData, context);
			} else if (ActionTriggerType == ActionTriggerType.Action) {
				return IsTriggerAction(actionData);
			}
			return false;
		}
		private bool IsTriggerItemReference(IActionData actionData, TriggerContext context)
		{
			// The type test also rejects a null Trigger. The item id is written into the nested
			// trigger's Reference and stays there after the call.
			if (Trigger is ItemTrigger ) {
				var trigger = (ItemTrigger)Trigger;
				trigger.Reference.CharacterItemId = actionData.EffectableData.Id;

				if (trigger.IsTriggered(context)) {
					return true;
				}
			}
			return false;
		}
		private bool IsTriggerAction(IActionData actionData)
		{
			if (Trigger is ActionDataTrigger ) {
				var trigger = (ActionDataTrigger)Trigger;

				// actionData is cast with as, so data that is not an ActionDataBase reaches
				// IsMatch as null.
				if (trigger.IsMatch(actionData as ActionDataBase)) {
					return true;
				}
			}
			return false;
		}
		private bool IsTriggerSkillReference(IActionData actionData, TriggerContext context)
		{
			if (Trigger is SkillTrigger ) {
				var trigger = (SkillTrigger)Trigger;
				trigger.Reference.CharacterSkillId = actionData.EffectableData.Id;

				if (trigger.IsTriggered(context)) {
					return true;
				}
			}
			return false;
		}
		private bool IsTriggerActor(IActionData actionData, TriggerContext context)
		{
			if (Trigger != null) {
				// The actor is looked up by actionData.CharacterId. The new context keeps the
				// caller's RootCharacter, action data, effect data and invoker.
				var triggerContext = new TriggerContext(DataContainerManager.CharacterContainer.Get(actionData.CharacterId), context);
				if (Trigger.IsTriggered(triggerContext)) {
					return true;
				}
			}
			return false;
		}
		private bool IsTriggerEffectTarget(TriggerContext context)
		{
			if (Trigger != null && context.EffectData != null) {
				var triggerContext = new TriggerContext(DataContainerManager.CharacterContainer.Get(context.EffectData.TargetCharacterId), context);
				if (Trigger.IsTriggered(triggerContext)) {
					return true;
				}
			}
			return false;
		}
		private bool IsTriggerAttachedBy(TriggerContext context)
		{
			if (Trigger != null && context.EffectData != null) {
				var triggerContext = new TriggerContext(DataContainerManager.CharacterContainer.Get(context.EffectData.AttachedBy), context);
				if (Trigger.IsTriggered(triggerContext)) {
					return true;
				}
			}
			return false;
		}
		private bool IsTriggerTargetCharacter(IActionData actionData, TriggerContext context)
		{
			if (Trigger != null) {
				var triggerContext = new TriggerContext(DataContainerManager.CharacterContainer.Get(actionData.TargetCharacterId), context);
				if (Trigger.IsTriggered(triggerContext)) {

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reports whether the part of value before the first '、' contains 'が'. For 'xが1、yが2' the
		/// tested part is 'xが1', which gives true; for 'x、yが2' it is 'x', which gives false.
		/// ToString uses the result to choose 'の' or 'が' as the joining particle.
		/// </summary>
		protected bool HasSubjectSencent(string value)
		{
			// 制御文を除く
			string selected = value;
			if (value.Contains("、")) {
				selected = value.Remove(value.IndexOf("、"));
			}
			if (selected.Contains("が")) {
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			if (Trigger != null) {
				Trigger.ApplyRevision(Revision);
				// Only the four character-based modes get the label prefix; the skill, item and
				// action modes return the nested text unchanged. Example: with label L and nested
				// text T, T containing 'が' before any '、' yields 'LのT', otherwise 'LがT'.
				if (ActionTriggerType == ActionTriggerType.Target
				|| ActionTriggerType == ActionTriggerType.Actor
				|| ActionTriggerType == ActionTriggerType.EffetTarget
				|| ActionTriggerType == ActionTriggerType.AttachedBy) {
					string tag = LabelAttribute.GetText(ActionTriggerType);
					string base_value = Trigger.ToString();
					if (HasSubjectSencent(base_value)) {
						return string.Format("{0}の{1}", tag, base_value);
					} else {
						return string.Format("{0}が{1}", tag, base_value);
					}
				} else {
					return Trigger.ToString();
				}
			}
			// Empty text when no nested trigger is set.
			return "";
		}
	}
}

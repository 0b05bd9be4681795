/*
 * Checks what a character has declared in the current round. Actions come from Round.PlotItems and
 * reactions from Round.Step.PlotItems, taking the first plot entry for that character. Without a
 * nested ActionTrigger, any declared entry is enough. With one, each declared entry becomes
 * ActionData in a new TriggerContext with the character as Actor, and the first entry that passes
 * makes the trigger true. ReactionTarget also limits reactions to those whose ActionId matches
 * context.TargetActionData.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Variable;


namespace QuestNotesCommon.Trigger
{
	[Description("シーン中の宣言内容によって判定します。")]
	[Header("宣言")]
	public class PlotTrigger : CharacterTriggerBase
	{
		[Description("アクションの種類を指定します。")]
		[Header("種類")]
		public PlotTriggerType TriggerType
		{
			get;
			set;
		}
		[Description("判定するためのトリガーを設定します。")]
		[Header("トリガー")]
		[Optional]
		public ActionTrigger Trigger
		{
			get;
			set;
		}
		public override EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.Reaction | EditableTimingType.Passive | EditableTimingType.NotNest;
			}
		}
		/// <summary>
		/// A missing character, or a TriggerType other than Action, Reaction and ReactionTarget,
		/// yields false.
		/// </summary>
		protected override bool IsTriggeredActual(TriggerContext context)
		{
			var character = GetCharacterOrDefault(context.Invoker, context.Actor);
			if (character != null) {
				if (TriggerType == PlotTriggerType.Action && IsTriggerAction(context, character)) {
					return true;
				} else if (TriggerType == PlotTriggerType.Reaction || TriggerType == PlotTriggerType.ReactionTarget) {
					if (IsTriggerReaction(context, character, TriggerType == PlotTriggerType.ReactionTarget)) {
						return true;
					}
				}
			}
			return false;
		}
		private bool IsTriggerAction(TriggerContext context, Character character)
		{
			// Only the first plot entry for the character is examined, and a null ActionDatas list
			// means false.
			var plotItem = UserDataManager.ActionManager.Round.PlotItems.Where(p => p.CharacterId == character.Id).FirstOrDefault();
			if (plotItem != null && plotItem.ActionDatas != null) {
				if (Trigger != null) {
					foreach (var actionData in plotItem.ActionDatas) {
						var triggerContext = new TriggerContext(character, context);
						triggerContext.ActionData = actionData;
						if (Trigger.IsTriggered(triggerContext)) {
							return true;
						}
					}
				} else  {
					// With no nested trigger, the result is whether the entry declares any action
					// at all.
					return plotItem.ActionDatas.Any();
				}
			}
			return false;
		}
		private bool IsTriggerReaction(TriggerContext context, Character character, bool isTarget)
		{
			var plotItem = UserDataManager.ActionManager.Round.Step.PlotItems.Where(p => p.CharacterId == character.Id).FirstOrDefault();
			if (plotItem != null) {
				IEnumerable<ReactionData> actionDatas = plotItem.ActionDatas;
				if (actionDatas == null) {
					return false;
				} else if (isTarget) { 
					if (context.TargetActionData == null) {
						return false;
					}
					actionDatas = actionDatas.Where(p => p.ActionId == context.TargetActionData.Id);
				}
				if (Trigger != null) {
					foreach (ReactionData reactionData in actionDatas) {
						var triggerContext = new TriggerContext(character, context);
						triggerContext.ActionData = reactionData;
						if (Trigger.IsTriggered(triggerContext)) {
							return true;
						}
					}
				} else  {
					return actionDatas.Any();
				}
			}
			return false;
		}

		public override string ToString()
		{
			string tag = LabelAttribute.GetText(TriggerType);
			if (Trigger == null) {
				return string.Format("{0}を宣言してい{1}場合", tag, GetConnectString("る"));
			} else {
				// '場合' is removed from the nested text, so the result contains a single trailing
				// '場合': a nested 'Xの場合' becomes 'Xの' followed by the type label.
				string triggerTag = Trigger.ToString().Replace("場合", "");
				return string.Format("{0}{1}を宣言してい{2}場合", triggerTag, tag, GetConnectString("る"));
			}
		}
	}
}

/*
 * One AI rule: trigger and target lists, plus an action or a reaction to perform. Prepare and
 * ToString use Action when it is set and fall back to Reaction otherwise, so one of the two must
 * be non-null. GetTargetResult resolves targets, taking a shortcut for two special target types.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using QuestNotesCommon.Target;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Enums;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Model.AI
{
	[Bridge.Reflectable]
	public class AIItem : ISerializedCloneable, ITargetSelector
	{
		/// <summary>
		/// Computed at run time, so it is left out of XML serialization.
		/// </summary>
		[XmlIgnore]
		public TargetResult TargetResult { get; set; }
		public List<TargetBase> Targets { get; set; }
		public List<TriggerBase> Triggers { get; set; }
		public bool AllowsObject { get; set; }
		public bool AllowsKnockOut { get; set; }
		public AIActionBase Action { get; set; }
		public bool IsStopAction { get; set; }
		public bool HasAutoInsertMoveAction { get; set; }
		public AIReactionBase Reaction { get; set; }
		public bool IsPrior { get; set; }
		/// <summary>
		/// Explicit ITargetSelector members map the selector's object flags onto the serialized
		/// AllowsObject and AllowsKnockOut properties.
		/// </summary>
		bool ITargetSelector.IsIncludedObject
		{
			get { return this.AllowsObject; }
			set { this.AllowsObject = value; }
		}

		/// <summary>
		/// When both are set, only the action is prepared; if both are null, the Reaction call
		/// throws a NullReferenceException.
		/// </summary>
		public Task Prepare()
		{
			if (Action != null) return Action.Prepare();
			return this.Reaction.Prepare();
		}

		bool ITargetSelector.IsIncludedObjectKnockouted
		{
			get { return this.AllowsKnockOut; }
			set { this.AllowsKnockOut = value; }
		}

		public AIItem()
		{
			this.Targets = new List<TargetBase>();
			this.Triggers = new List<TriggerBase>();
			this.IsPrior = true;
		}

		public TargetResult GetTargetResult(TargetContext context, IActionData action)
		{
			// ActionOwner targets the owner of context.TargetActionData, and Own targets the
			// acting character; each returns a one-element result with no stealth filtering.
			if (action.EffectableData.TargetSpecialType == TargetType.ActionOwner)//使用者、ランダム対象
			{
				var result = new TargetResult();
				result.TargetCharacterIds.Add(context.TargetActionData.CharacterId);
				return result;
			}
			else if (action.EffectableData.TargetSpecialType == TargetType.Own)//自身
			{
				var result = new TargetResult();
				result.TargetCharacterIds.Add(action.CharacterId);
				return result;
			}
			// Any other target type goes through the general overload, which drops characters
			// under the Stealth condition.
			return this.GetTargetResult(context, (p) => { return !p.HasCondition(ConditionType.Stealth); });
		}

		/// <summary>
		/// Example: triggers [A, B], one target T and Action X give "A &amp;...、Tに[X]"; with empty
		/// lists only "[X]" remains.
		/// </summary>
		public override string ToString()
		{
			var trigger = Triggers.FirstOrDefault();
			var triggerText = "";
			if (trigger != null) triggerText = trigger.ToString();
			if (Triggers.Count >= 2) triggerText += " &...";
			if (!string.IsNullOrEmpty(triggerText)) triggerText += "、";

			var target = Targets.FirstOrDefault();
			var targetText = "";
			if (target != null) targetText = target.ToString();
			if (Targets.Count >= 2) targetText += " &...";
			if (!string.IsNullOrEmpty(targetText)) targetText += "に";
			var action = "";
			if (this.Action != null) action = this.Action.ToString();
			else action = this.Reaction.ToString();
			return string.Format("{0}{1}[{2}]", triggerText, targetText, action);
		}
	}
}

/*
 * Compares the distance between the actor and the root character with Range plus Revision, using
 * the chosen comparison operator. The distance is either the board distance between their
 * locations or, with ByPath, the length of the shortest path found by LocationSelector.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Trigger
{
	[Header("距離")]
	[Description("判定者からの距離で判定とします。")]
	public class RangeTrigger : CharacterTriggerBase
	{
		public override EditableTimingType EditableTimingType {
			get { return EditableTimingType.All | EditableTimingType.OnlyNest;}
		}

		[Header("レンジ")]
		[Description("判定する距離を設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
		[Required]
		public VariableProperty<int> Range {get; set; }

		[Description("判定方法を選択します。")]
		[Header("判定方法")]
		public ComparisonOperator Type {get; set;}

		[Header("道のり")]
		[Description("道のりによる判定方法を行うかどうか設定します。")]
		public bool ByPath {get; set;}

		public RangeTrigger()
		{
			Range = (VariableProperty<int>)1;
		}

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			// Both characters are needed; without either one the trigger never fires.
			if (context.Actor != null && context.RootCharacter != null) {
				int distance = 0;
				if (ByPath) {
					var selector = new LocationSelector(null);
					var result = selector.GetShortestPath(context.Actor, context.RootCharacter.Location, false);
					// An empty path fails the check because no route exists. The exception is when
					// both characters share a location, in which case the distance stays 0.
					if (result.Count == 0 && context.RootCharacter.Location != context.Actor.Location) {
						return false;
					}
					distance = result.Count;
				} else {
					distance = context.RootCharacter.Location.GetDistance(context.Actor.Location);
				}

				// Revision shifts the threshold: Range 3 with Revision 1 compares the distance
				// against 4.
				int range = Range.GetActualValue(context.Invoker) + Revision;
				return (Type.IsMatch(distance, range));
			} else {
				return false;
			}
		}

		public override string ToString()
		{
			var optionText = "";
			if (ByPath) {
				optionText = "道のりで";
			}
			var operatorText = LabelAttribute.GetText(Type, "conjunction");
			// The text resolves Range without an invoker, unlike the check above.
			var range = Range.GetActualValue() + Revision;
			return string.Format("{2}距離が{0}{1}場合", range, operatorText, optionText);
		}
	}
}

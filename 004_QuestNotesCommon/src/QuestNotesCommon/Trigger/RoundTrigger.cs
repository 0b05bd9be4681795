/*
 * Fires on rounds of the form A·x + B, where A is EveryCount and B is StartCount. It reads the
 * current round from the board of the character held by UserDataManager, and without that board it
 * never fires.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Trigger
{
	[Header("ラウンド")]
	[Description("現在のラウンド数で判定します。")]
	public class RoundTrigger : TriggerBase
	{
		[Description("Ax+Bラウンドを条件にします。")]
		[Required]
		[Header("A")]
		[CommandControlMember(CommandControlMemberType.Number)]
		public VariableProperty<int> EveryCount { get; set; }

		[Description("Ax+Bラウンドを条件にします。")]
		[CommandControlMember(CommandControlMemberType.Number)]
		[Header("B")]
		[Required]
		public VariableProperty<int> StartCount { get; set; }

		public RoundTrigger()
		{
			EveryCount = (VariableProperty<int>)1;
			StartCount = (VariableProperty<int>)0;
		}

		public override EditableTimingType EditableTimingType {
			get { return EditableTimingType.All | EditableTimingType.NotNest; }
		}

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			int every = EveryCount.GetActualValue(context.Invoker);
			int start = StartCount.GetActualValue(context.Invoker);
			if (UserDataManager.Character != null && UserDataManager.Character.Board != null) {
                // One is added to make the round 1-based before B is subtracted. With Board.Round
                // 4, A 2 and B 1, the round becomes 4 and 4 % 2 is 0, so the trigger fires.
                int round = UserDataManager.Character.Board.Round + 1- start;

				// An A of zero means a single round: only the round equal to B fires, and the
				// division below is avoided.
				if (every == 0) {
					if (round == 0) {
						return true;
					}
				} else if (round / every >= 0 && round % every == 0) {
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			// The string form of EveryCount decides the wording, and "0" uses the single-round
			// text.
			if ((string)EveryCount != "0") {
				return string.Format("ラウンドが{0} x + {1}{2}場合", EveryCount, StartCount, GetConnectString());
			}
			return string.Format("ラウンドが {0}{1}場合", StartCount, GetConnectString());
		}
	}
}

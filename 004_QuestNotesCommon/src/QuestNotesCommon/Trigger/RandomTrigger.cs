/*
 * Fires with the probability given by Percent, resolved through the invoker, and draws from the
 * shared random source on UserDataManager.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Trigger
{
	[Header("確率")]
	[Description("確率で判定します。")]
	public class RandomTrigger : TriggerBase
	{
		[Header("パーセント")]
		[Required]
		[Description("指定した数値％の確率を判定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
		public VariableProperty<int> Percent { get; set; }

		public RandomTrigger()
		{
			Percent = (VariableProperty<int>)100;
		}

		protected override bool IsTriggeredActual(TriggerContext context)
		{
			var percent = Percent.GetActualValue(context.Invoker);
			// For a draw from 0 to 99, as System.Random.Next(100) gives, percent 30 fires on 30 of
			// the 100 values. A value of 100 or more always fires, and 0 or less never does.
			var random = UserDataManager.Random.Next(100);
			if (percent > random) {
				return true;
			} else {
				return false;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}%{1}場合", Percent, GetConnectString());
		}
	}
}

/*
 * Filters log entries by the kind of data they carry, either dice results or detail data, and
 * checks both the message itself and its fragments.
 */
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.View.Log;

namespace QuestNotesCommon.Model.Log.LogFilter
{
	[Description("ログに含まれるデータでフィルターします。")]
	[Header("データ")]
	public class DataLogFilter : LogFilterBase
	{
		[Description("ログに含まれるデータの種類を指定します。")]
		[Header("データ")]
		public DataLogFilterType DataLogFilterType { get; set; }

		public DataLogFilter()
		{
			this.DataLogFilterType = DataLogFilterType.Dice;
		}

		protected override bool IsFilteredActual(ILogFilterContext context)
		{
			// Dice matches a dice-type message or any DiceFragment; every other DataLogFilterType
			// value falls through to the detail-data test below.
			if (this.DataLogFilterType == DataLogFilterType.Dice)
			{
				return context.Type == ChatMessageType.Dice ||
					(context.Fragments != null && context.Fragments.OfType<DiceFragment>().Any());
			}

			return context.DetailData != null ||
				(context.Fragments != null && context.Fragments.OfType<DetailFragment>().Any());
		}

		public override string ToString()
		{
			return LabelAttribute.GetText(this.DataLogFilterType) + GetConnectString();
		}
	}
}

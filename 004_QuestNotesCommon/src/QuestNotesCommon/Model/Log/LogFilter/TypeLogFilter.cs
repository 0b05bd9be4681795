/*
 * Maps the selected LogFilterType to a set of ChatMessageType values and passes logs whose Type is
 * in that set.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Message;
using System;

namespace QuestNotesCommon.Model.Log.LogFilter
{
	[Header("タイプ")]
	[Description("ログの種類でフィルターします。")]
	public class TypeLogFilter : LogFilterBase
	{
		[Header("タイプ")]
		[Description("ログの種類を選択を指定します。")]
		public LogFilterType LogFilterType { get; set; }


		public TypeLogFilter()
		{
			this.LogFilterType = LogFilterType.Chat;
		}

		protected override bool IsFilteredActual(ILogFilterContext context)
		{
			if (this.LogFilterType == LogFilterType.System)
			{
				// The System choice also passes Log messages.
				return context.Type == ChatMessageType.System || context.Type == ChatMessageType.Log;
			}
			else if (this.LogFilterType == LogFilterType.Notice)
			{
				return context.Type == ChatMessageType.Notice;
			}
			else if (this.LogFilterType == LogFilterType.Private)
			{
				return context.Type == ChatMessageType.Private;
			}
			else
			{
				//通常チャットその他
				return context.Type == ChatMessageType.Board ||
					context.Type == ChatMessageType.Normal ||
					context.Type == ChatMessageType.Room ||
					context.Type == ChatMessageType.Private;

			}
		}

		public override string ToString()
		{
			return LabelAttribute.GetText(this.LogFilterType) + GetConnectString();
		}
	}
}

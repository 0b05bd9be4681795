/*
 * Passes logs whose Content contains the configured string, using case-sensitive ordinal
 * comparison.
 */
using QuestNotesCommon.Attribute;
using System;
using System.Linq;

namespace QuestNotesCommon.Model.Log.LogFilter
{
	[Description("発言者タイプでフィルターします。")]
	[Header("内容")]
	public class ContentLogFilter : LogFilterBase
	{
		[Description("ログに含まれる文字列を指定します。")]
		[Header("内容")]
		public string Content { get; set; }

		public ContentLogFilter()
		{
			// With the empty default, Contains is always true, so every log passes.
			this.Content = "";
		}

		protected override bool IsFilteredActual(ILogFilterContext context)
		{
			return context.Content.Contains(this.Content);
		}

		public override string ToString()
		{
			return string.Format("内容[{0}]{1}", this.Content, this.GetConnectString());
		}
	}


}

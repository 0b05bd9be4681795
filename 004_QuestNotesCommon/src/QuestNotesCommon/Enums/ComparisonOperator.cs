/*
 * Defines the six comparison operators used in conditions. Each carries a symbol label, labels
 * keyed "text" and "conjunction" as ComparisonTextType names them, and a description. The IsMatch
 * extensions evaluate these operators.
 */
using System;

namespace QuestNotesCommon.Enums
{
	/// <summary>
	/// Only Equal has an explicit value of 0. The rest take 1 through 5 in declaration order, so
	/// inserting or reordering members changes their numbers.
	/// </summary>
	public enum ComparisonOperator
	{
		[QuestNotesCommon.Attribute.Label("==")]
		[QuestNotesCommon.Attribute.Label("の", "conjunction")]
		[QuestNotesCommon.Attribute.Label("", "text")]
		[QuestNotesCommon.Attribute.Description("両辺が等しいことを条件とします")]
		Equal = 0,
		[QuestNotesCommon.Attribute.Label(">=")]
		[QuestNotesCommon.Attribute.Label("以上", "text")]
		[QuestNotesCommon.Attribute.Label("以上の", "conjunction")]
		[QuestNotesCommon.Attribute.Description("右辺以上であることを条件とします。")]
		GreaterOrEqual,
		[QuestNotesCommon.Attribute.Label(">")]
		[QuestNotesCommon.Attribute.Label("より大きい", "conjunction")]
		[QuestNotesCommon.Attribute.Label("より大きい", "text")]
		[QuestNotesCommon.Attribute.Description("右辺より大きいことを条件とします。")]
		Greater,
		[QuestNotesCommon.Attribute.Label("<=")]
		[QuestNotesCommon.Attribute.Label("以下", "text")]
		[QuestNotesCommon.Attribute.Label("以下の", "conjunction")]
		[QuestNotesCommon.Attribute.Description("右辺以下であることを条件とします。")]
		LessOrEqual,
		[QuestNotesCommon.Attribute.Label("<")]
		[QuestNotesCommon.Attribute.Label("より小さい", "text")]
		[QuestNotesCommon.Attribute.Label("より小さい", "conjunction")]
		[QuestNotesCommon.Attribute.Description("右辺より小さいことを条件とします。")]
		Less,
		[QuestNotesCommon.Attribute.Label("!=")]
		[QuestNotesCommon.Attribute.Label("でない", "text")]
		[QuestNotesCommon.Attribute.Label("でない", "conjunction")]
		[QuestNotesCommon.Attribute.Description("両辺が等しくないことを条件とします")]
		NotEqual
	}
}

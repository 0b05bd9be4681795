/*
 * Three-way can, cannot or either setting with display labels; Either is zero and so is the
 * default.
 */
using System;

namespace QuestNotesCommon.Enums
{
	public enum CanType
	{
		[QuestNotesCommon.Attribute.Description("どちらでも構わない場合")]
		[QuestNotesCommon.Attribute.Label("-")]
		Either = 0,
		[QuestNotesCommon.Attribute.Label("○")]
		[QuestNotesCommon.Attribute.Description("可能な場合")]
		Can,
		[QuestNotesCommon.Attribute.Label("☓")]
		[QuestNotesCommon.Attribute.Description("不可能な場合")]
		Cant,

		/// <summary>
		/// None is an alias of Either, both zero.
		/// </summary>
		None = Either
	}
}

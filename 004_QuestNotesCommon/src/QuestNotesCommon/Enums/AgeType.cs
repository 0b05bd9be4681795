/*
 * Character age brackets from Child to Senior, each with a label and a description attribute for
 * display.
 */
using System;

namespace QuestNotesCommon.Enums
{
	public enum AgeType
	{
		/// <summary>
		/// Child is fixed at zero, so an unset value reads as Child.
		/// </summary>
		[QuestNotesCommon.Attribute.Label("子供")]
		[QuestNotesCommon.Attribute.Description("子供のキャラクターを指定します")]
		Child = 0,
		[QuestNotesCommon.Attribute.Label("若者")]
		[QuestNotesCommon.Attribute.Description("若者のキャラクターを指定します")]
		Young,
		[QuestNotesCommon.Attribute.Label("大人")]
		[QuestNotesCommon.Attribute.Description("大人のキャラクターを指定します")]
		Adult,
		[QuestNotesCommon.Attribute.Label("壮年")]
		[QuestNotesCommon.Attribute.Description("壮年のキャラクターを指定します")]
		Senior,
	}
}

/*
 * Bit flags for the timings at which something may be edited, combined with bitwise OR; each flag
 * has a display label.
 */
using System;

namespace QuestNotesCommon.Enums
{
	[Flags]
	public enum EditableTimingType
	{
		[QuestNotesCommon.Attribute.Label("なし")]
		None = 0,
		/// <summary>
		/// All is a single bit of its own, not the union of the other flags, so it has to be tested
		/// separately.
		/// </summary>
		[QuestNotesCommon.Attribute.Label("全て")]
		All = 1 << 0,
		[QuestNotesCommon.Attribute.Label("リアクション")]
		Reaction = 1 << 1,
		[QuestNotesCommon.Attribute.Label("アクション")]
		Action = 1 << 2,
		[QuestNotesCommon.Attribute.Label("パッシブ")]
		Passive = 1 << 3,
		[QuestNotesCommon.Attribute.Label("サポート")]
		Support = 1 << 4,
		[QuestNotesCommon.Attribute.Label("ターゲット")]
		Target = 1 << 5,
		[QuestNotesCommon.Attribute.Label("コマンド")]
		Command = 1 << 6,
		/// <summary>
		/// Talk starts at bit 9 because bits 7 and 8 are taken by the nesting flags below.
		/// </summary>
		[QuestNotesCommon.Attribute.Label("トーク")]
		Talk = 1 << 9,
		[QuestNotesCommon.Attribute.Label("ボード")]
		Board = 1 << 10,
		[QuestNotesCommon.Attribute.Label("アクション（作戦）")]
		AIAction = 1 << 12,
		[QuestNotesCommon.Attribute.Label("リアクション（作戦）")]
		AIReaction = 1 << 13,
		[QuestNotesCommon.Attribute.Label("パッシブ（自アクション対象）")]
		PassiveAction = 1 << 14,

		/// <summary>
		/// Nesting flags sit on bits 7, 11 and 8, between the timing bits, so a new flag must avoid
		/// those positions.
		/// </summary>
		[QuestNotesCommon.Attribute.Label("ネスト可")]
		CanNest = 1 << 7,
		[QuestNotesCommon.Attribute.Label("ネスト不可")]
		NotNest = 1 << 11,
		[QuestNotesCommon.Attribute.Label("ネストのみ")]
		OnlyNest = 1 << 8
	}
}

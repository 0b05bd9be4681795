/*
 * Penalty levels with display labels, from None at zero through Ban at three.
 */
using System;

namespace QuestNotesCommon.Enums
{
	public enum PenaltyType
	{
		[QuestNotesCommon.Attribute.Label("なし")]
		None = 0,
		[QuestNotesCommon.Attribute.Label("強制常時プライベート")]
		PrivateOnly,
		[QuestNotesCommon.Attribute.Label("一時的な利用禁止")]
		Suspend,
		[QuestNotesCommon.Attribute.Label("永続的な利用禁止")]
		Ban
	}
}

/*
 * Lists three license kinds with display labels; their names also form icon file names.
 */
using System;

namespace QuestNotesCommon.Enums
{
	public enum LicenseType
	{
		[QuestNotesCommon.Attribute.Label("放送")]
		Broadcast = 0,
		[QuestNotesCommon.Attribute.Label("二次創作")]
		Fanfiction,
		[QuestNotesCommon.Attribute.Label("転載")]
		Reprint
	}
}

using System;

namespace QuestNotesCommon.Enums
{
	/// <summary>
	/// 方向、向きフラグのEnum定義です
	/// </summary>
	[Flags]
	public enum Directions
	{
		None = 1,
		/// <summary>
		/// Each direction is its own bit, so directions can be combined with |.
		/// </summary>
		Up = 1 << 1, //上向き
		Down = 1 << 2, //下向き
		Right = 1 << 3, //右向き;
		Left = 1 << 4 //左向き
	}
}

/*
 * Carries a stamp operation type, an identifier and a Stamp object, with no handling logic of its
 * own.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// スタンプ方法を通知します。
	/// </summary>
	public class StampMessage : MessageBase
	{
		// 通知するスタンプの方法
		public StampMessageType Type { get; set; }


		public string Id { get; set; }


		// 新規作成、変更の場合は最新のスタンプ画像
		public Stamp Stamp { get; set; }
	}
}

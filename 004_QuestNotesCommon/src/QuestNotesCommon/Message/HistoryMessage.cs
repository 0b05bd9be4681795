/*
 * Carries a history type and a message type for updating the client's history.
 */
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// クライアントの履歴を更新するためのメッセージです。
	/// </summary>
	public class HistoryMessage : MessageBase
	{
		// タイプ
		[DataMember]
		public HistoryType Type { get; set; }

		[DataMember]
		public HistoryMessageType MessageType { get; set; }
	}
}

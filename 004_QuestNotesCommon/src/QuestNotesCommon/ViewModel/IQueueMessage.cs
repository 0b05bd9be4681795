using QuestNotesCommon.Interface;
using System;

namespace QuestNotesCommon.ViewModel
{
	/// <summary>
	/// キュータスクのインターフェースです。
	/// </summary>
	public interface IQueueMessage : IEntity, ISerializedCloneable
	{
		/// <summary>
		/// メッセージの処理を取得または設定します。
		/// </summary>
		Action Action { get; set; }
	}
}

/*
 * One message type serves both to ask other clients to test a trigger and to carry their answer. A
 * message that still holds SerializedTrigger is a request: it is tested against the player's
 * character and sent back to its sender. A message without it is a reply, and its Result is stored
 * under Id in the TriggerBridgeManager.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// トリガー判定
	/// </summary>
	public class TriggerMessage : BroadcastMessageBase
	{
		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string SerializedTrigger { get; set; }


		[DataMember]
		public bool Result { get; set; }
	}

	/// <summary>
	/// メッセージを受信して処理を行います。
	/// </summary>
	[ConsumerType(typeof(TriggerMessage))]
	public class TriggerMessageConsumer : MessageConsumerBase<TriggerMessage>
	{
		public override void Invoke()
		{
			if (this.Message.SerializedTrigger != null)
			{
				this.SendReplyMessage();
			}
			else
			{
				this.ReceiveReplyMessage();
			}
		}

		private void SendReplyMessage()
		{
			var isTarget = SerializeUtility.Deserialize<TriggerBase>(this.Message.SerializedTrigger).IsTriggered(new TriggerContext(UserDataManager.Character));
			// Clearing the trigger also sends the answer down the reply branch when it arrives.
			this.Message.SerializedTrigger = null; // 他のクライアントのデータをシェアしない

			// 結果を返信する
			this.Message.Target = this.Message.FromCharacterId;
			this.Message.Result = isTarget;
			UserDataManager.QuestNotesClient.SendReplyMessage(this.Message, null, false);
		}

		private void ReceiveReplyMessage()
		{
			UserDataManager.TriggerBridgeManager.SetResult(this.Message.Id, this.Message.Result);
		}
	}
}

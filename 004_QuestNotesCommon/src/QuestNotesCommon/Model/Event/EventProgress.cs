/*
 * Records a value updated during an event. IsMatch checks a command consumer against the optional
 * CommandId and ContextId, where a null or empty field acts as a wildcard.
 */
using QuestNotesCommon.Command;
using System;

namespace QuestNotesCommon.Model.Event
{
	//イベント中に更新された情報を示す
	[Bridge.Reflectable(Inherits = true)]
	public class EventProgress
	{
		public string CommandId { get; set; }
		public string FromCharacterId { get; set; }
		public string Value { get; set; }
		public string ContextId { get; set; }

		//引数のCommandが、イベント中に更新されているか判別する
		public bool IsMatch(CommandConsumerBase commandConsumer)
		{
			if (commandConsumer == null || commandConsumer.Invoker == null)
			{
				//Consumerが存在しない場合、マッチするはずがない
				return false;
			}

			// For example, with CommandId empty and ContextId "c1", every consumer whose
			// Invoker.ContextId is "c1" matches.
			if (!String.IsNullOrEmpty(this.CommandId) && commandConsumer.CommandId != this.CommandId)
			{
				//CommandIdの指定がある場合、一致しない場合はNG
				return false;
			}

			if (!String.IsNullOrEmpty(this.ContextId) && commandConsumer.Invoker.ContextId != this.ContextId)
			{
				//ContextIdの指定がある場合、一致しない場合はNG
				return false;
			}

			return true;
		}

	}
}

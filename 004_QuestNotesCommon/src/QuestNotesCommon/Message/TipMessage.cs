/*
 * Shares a tip through a callback message; the consumer adds tips from other characters to the
 * scene.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
	public class TipMessage : CallbackMessageBase
	{
		[DataMember]
		public Tip Tip
		{
			get;
			set;
		}
	}

	[ConsumerType(typeof(TipMessage))]
	public class TipMessageConsumer : MessageConsumerBase<TipMessage>
	{
		public override void Invoke()
		{
			// Tips sent by the local character are ignored here.
			if (this.Message.FromCharacterId == UserDataManager.Character.Id)
			{
				return;
			}

			UserDataManager.Scene.AddTip(this.Message.Tip);
		}
	}
}

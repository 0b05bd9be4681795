/*
 * Broadcasts a tip object placed on the board. The consumer replaces the local board's object at
 * the same location with the received one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
	public class TipObjectMessage : BroadcastMessageBase
	{
		[DataMember]
		public TipObject TipObject
		{
			get;
			set;
		}
	}

	[ConsumerType(typeof(TipObjectMessage))]
	public class TipObjectMessageConsumer : MessageConsumerBase<TipObjectMessage>
	{
		public override void Invoke()
		{
			if (this.Message.FromCharacterId != UserDataManager.Character.Id)
			{
				// Only the first object at that location is removed, and messages from the local
				// character are ignored.
				var preTipObject = UserDataManager.Character.Board.TipObjects.Where(p => p.Location == this.Message.TipObject.Location).FirstOrDefault();

				if (preTipObject != null)
				{
					UserDataManager.Character.Board.TipObjects.Remove(preTipObject);
				}

				// A deleted object only clears the location.
				if (!this.Message.TipObject.IsDeleted)
				{
					UserDataManager.Character.Board.TipObjects.Add(this.Message.TipObject);
				}
			}
		}
	}
}

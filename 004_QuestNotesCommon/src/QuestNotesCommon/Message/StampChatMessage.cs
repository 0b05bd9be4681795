/*
 * Shows a stamp sent in chat. Invoke drops the stamp when the sender is blocked, when the stamp id
 * is not an integer, when there is no log view for the broadcast type, or when the sender's
 * character is unknown. Private and private-global stamps must also pass OnPrivateMessage. The
 * stamp fragment is then loaded. Once it is loaded, on the dispatcher, a log entry is added to the
 * view, and also to the talk history for private-global stamps. Board and party stamps
 * additionally get a Speak call and a character tag.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// スタンプ情報の通知です。
	/// </summary>
	public class StampChatMessage : BroadcastMessageBase
	{
		[DataMember]
		public string StampId { get; set; }
	}

	/// <summary>
	/// 通知を受け取る実装です。
	/// </summary>
	[ConsumerType(typeof(StampChatMessage))]
	public class StampChatMessageConsumer : BroadcastMessageConsumerBase<StampChatMessage>
	{
		/// <summary>
		/// Null, empty or non-numeric ids such as "abc" fail; "12" passes.
		/// </summary>
		public bool Validate()
		{
			var stampId = 0;
			if (!int.TryParse(Message.StampId, out stampId))
			{
				return false;
			}

			return true;
		}

		public override void Invoke()
		{
			if (BlockChecker.IsBlocked(this.Message.FromCharacterId))
			{
				return;
			}
			if (!Validate())
			{
				return;
			}
			var logView = UserDataManager.MainView.GetLogView(Message.BroadcastType, this.GetViewCharacterId());

			if (logView == null) return;
			var character = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);
			if (character == null)
			{
				return;
			}
			if (Message.BroadcastType == BroadcastType.Personal || Message.BroadcastType == BroadcastType.PersonalGlobal)
			{
				// A false result from OnPrivateMessage stops the stamp from being shown.
				if (!(this.OnPrivateMessage(character, "(スタンプ)", "{0} : {1}")))
				{
					return;
				}
			}

			FragmentCollection fragments = new FragmentCollection();
		    fragments.Add(new StampFragment()
		    {
				StampId = Message.StampId,
			});
			fragments.Load().ContinueWithOnDispatcher(p =>
			{
				MessageLog newLog = CreateMessageLog(character, fragments);
				if (Message.BroadcastType == BroadcastType.PersonalGlobal)
				{
					UserDataManager.TalkHistory.Add(this.GetViewCharacterId(), newLog);
				}
				logView.AddMessageLog(newLog, true);
				if (Message.BroadcastType == BroadcastType.Board || Message.BroadcastType == BroadcastType.Party)
				{
					SpeakCharacter();
					UserDataManager.MainView.ShowCharacterTag(character, newLog);
				}
			});
		}
		/// <summary>
		/// The sender may have no object on the board, in which case nothing speaks.
		/// </summary>
		private void SpeakCharacter()
		{
			var boardObject = UserDataManager.Scene.GetBoardObject(Message.FromCharacterId);
			if (boardObject != null)
			{
					boardObject.View.Speak(ChatMessageType.Notice);
			}
		}
		private MessageLog CreateMessageLog(Character character, FragmentCollection fragments)
		{
			var newLog = new MessageLog(character, fragments, ChatMessageType.Notice);
			// Logs for a private callback start out marked as read.
			if (IsPrivateCallback)
			{
				newLog.IsRead = true;
			}
			return newLog;
		}
	}
}

/*
 * Shared logic for broadcast consumers, chiefly writing private chat into the log view.
 * IsPrivateCallback switches viewpoint: false shows an incoming message "From" the sender, true
 * shows the current character's own message "To" its target. When configuration disallows direct
 * chat from anyone, incoming private messages from non-friends are refused and answered with a
 * notice.
 */
namespace QuestNotesCommon.Message
{
	using QuestNotesCommon.DataContainer;
	using QuestNotesCommon.Extend;
	using QuestNotesCommon.Manager;
	using QuestNotesCommon.Model;
	using QuestNotesCommon.Model.Entity;
	using QuestNotesCommon.Model.Log;
	using QuestNotesCommon.Model.View.Log;

	public abstract class BroadcastMessageConsumerBase<T> : MessageConsumerBase<T> where T : BroadcastMessageBase
	{
		public bool IsPrivateCallback { get; set; }

		/// <summary>
		/// Returns false only when the message is refused; format receives the name as {0} and
		/// content as {1}, so "{0}: {1}" with sender A and "hi" yields "(From A: hi)".
		/// </summary>
		protected bool OnPrivateMessage(Character character, string content, string format)
		{
			// フレンド以外とのチャットを受け取らない設定の場合はここで終了
			if (this.IsPrivateCallback == false && UserDataManager.ConfigData.IsEnabledDirectChatFromAnyone == false)
			{
				if (UserDataManager.Character.CharacterBase.PlayerCharacter.GetFriendCharacter(this.Message.FromCharacterId) == null)
				{
					this.ReplayNotAllowDirectMessage();
					return false;
				}
			}

			string name = string.Format(format, character.Name, content);
			string fromName = string.Format("(From {0})", name);
			if (this.IsPrivateCallback)
			{
				// In the outgoing case the displayed name comes from the target character looked
				// up in the container, not from the sender.
				var target = DataContainerManager.CharacterContainer.Get(this.Message.Target);
				name = string.Format(format, target.Name, content);
				fromName = string.Format("(To {0})", name);
			}

			TextParser parser = new TextParser(true);
			var fragment = parser.Parse(fromName);

			// The log entry is added on the dispatcher after the parsed fragment loads, so this
			// method returns true before the entry appears.
			fragment.Load().ContinueWithOnDispatcher(p =>
			{
				MessageLog messageLog = new MessageLog(character, fragment, ChatMessageType.Private);
				UserDataManager.MainView.LogView.AddMessageLog(messageLog, true);
			});

			return true;
		}

		private void ReplayNotAllowDirectMessage()
		{
			// The refusal goes back to the sender as a personal Notice chat message.
			ChatMessage message = new ChatMessage();
			message.BroadcastType = BroadcastType.Personal;
			message.ChatMessageType = ChatMessageType.Notice;
			message.Target = this.Message.FromCharacterId;
			message.Content = "はフレンド以外との個別チャットを受信しない設定になっています。";
			UserDataManager.QuestNotesClient.SendMessage(message, true);
		}

		/// <summary>
		/// 表示しているキャラクター情報を持ってくる
		/// </summary>
		protected string GetViewCharacterId()
		{
			if (this.IsPrivateCallback)
			{
				return this.Message.Target;
			}
			else
			{
				return this.Message.FromCharacterId;
			}
		}
	}
}

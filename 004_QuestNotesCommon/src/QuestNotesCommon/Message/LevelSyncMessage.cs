/*
 * Applies or lifts a level sync on the character who sent the request, using the stored copy in
 * the character container. A Level of zero lifts the sync and clears the character source and the
 * actual level. Any other value stores the sent source and sets the actual level. Each case writes
 * the character back and logs a line, prefixed with the sender's name when the sender is someone
 * else.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// レベルシンク要求を行うメッセージです。
	/// </summary>
	public class LevelSyncMessage : CallbackMessageBase
	{
		/// <summary>
		/// レベルシンクを行うレベルです。
		/// </summary>
		[ValueRange(30, 0)]
		[DataMember]
		public int Level { get; set; }


		[DataMember]
		[CallbackMember]
		public string CharacterSource { get; set; }

	}

	/// <summary>
	/// メッセージを実装します。
	/// </summary>
	[ConsumerType(typeof(LevelSyncMessage))]
	public class LevelSyncMessageConsumer : MessageConsumerBase<LevelSyncMessage>
	{
		public override void Invoke()
		{
			var character = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);
			if (character == null)
			{
				return;
			}
		    var prefix = "";
			// Only the player's own character has pending temporary status changes rolled back;
			// other characters get a name prefix instead.
			if (this.Message.FromCharacterId != UserDataManager.Character.Id)
			{
                prefix = string.Format("{0}が", character.Name);
		    }
            else if (character.TemporaryStatusChangeData.HasChanges) // 自キャラだったら仮ステータス替えを一度終了させる
            {
                // これは変更済み仮ステータスのバックアップを全て旧ステータスに戻すメソッドです
                character.TemporaryStatusChangeData.Rollback();
		    }
            if (Message.Level == 0) // 解除
			{
				character.CharacterSource = null;
				character.ActualLevel = 0;
				DataContainerManager.CharacterContainer.Set(character);
				var text = string.Format("{0}レベルシンクを解除しました。", prefix);
				UserDataManager.MainView.LogView.AddMessage(text);
			}
			else // 適用
			{
				character.Source = this.Message.CharacterSource;
				character.ActualLevel = this.Message.Level;
				DataContainerManager.CharacterContainer.Set(character);

				// For Level 20, the log shows level 20 and the CP returned by Level.GetMaxCP(20).
				var text = string.Format("{0}レベル{1}(CP{2})にレベルシンクしました。", prefix, character.ActualLevel, Level.GetMaxCP(character.ActualLevel));
				UserDataManager.MainView.LogView.AddMessage(text);
			}
		}
	}
}

/*
 * Applies a customization to the local copy of the item or skill named by TargetId and reports it.
 * The message's Type picks the item or the skill container. Data becomes the new Customize value,
 * and an empty Data means the customization is cleared. The value is set whoever sent the message.
 * Logs, sound and the detail view appear only when the sender is in the player's party. Only the
 * player's own items or skills are re-inserted into their lists.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// アイテムやスキルをユニーク化するメッセージです。
	/// 受け取るとCustomizeプロパティが変更されます。
	/// </summary>
	public class CustomizeMessage : BroadcastMessageBase
	{
		[DataMember]
		public string TargetId { get; set; }


		[DataMember]
		public string Data { get; set; }

		[DataMember]
		public CustomizeMessageType Type { get; set; }
	}

	/// <summary>
	/// メッセージを処理するクラスです。
	/// </summary>
	[ConsumerType(typeof(CustomizeMessage))]
	public class CustomizeMessageConsumer : MessageConsumerBase<CustomizeMessage>
	{
		/// <summary>
		/// The Item type reads the item container; every other type falls through to the skill
		/// container.
		/// </summary>
		private ICustomizable GetData()
		{
			if (Message.Type == CustomizeMessageType.Item)
			{
				return DataContainerManager.CharacterItemContainer.Get(Message.TargetId);
			}
			return DataContainerManager.CharacterSkillContainer.Get(Message.TargetId);
		}

		public override void Invoke()
		{
			var data = this.GetData();
			if (data == null)
			{
                // 見つからないことがある
				return;
			}
			// The name is read before Customize is set, so the logs can show both the old name
			// and, through data.Name, the new one.
			var beforeName = "";
			beforeName = data.ActualName;

			data.Customize = Message.Data;
			// Null or empty Data counts as a clear.
			if (!string.IsNullOrEmpty(Message.Data))
			{
				ShowDetail(beforeName, data);
			}
			else
			{
				ShowClearLog(beforeName, data);
			}
		}

		private void ShowClearLog(string beforeName, IDetailData data)
		{
			var character = DataContainerManager.CharacterContainer.Get(Message.FromCharacterId);
			if (character != null && character.IsSamePartyWith(UserDataManager.Character.Id)) // パーティキャラ
			{
				if (character.Id == UserDataManager.Character.Id)
				{
					var message = string.Format("[{0}]のユニーク化を解除しました。", beforeName);
					UserDataManager.MainView.LogView.AddMessage(message);
					ReplaceData(data);
				}
				else
				{
					var message = string.Format("{0}が[{1}]のユニーク化を解除しました。", character.Name, beforeName);
					UserDataManager.MainView.LogView.AddMessage(message);
				}
			}
		}

		/// <summary>
		/// Looks the entry up by Id in the player's own list, then removes and re-adds that same
		/// object; no new object is made.
		/// </summary>
		private void ReplaceData(IDetailData data)
		{
			if (Message.Type == CustomizeMessageType.Item)
			{
				var item = UserDataManager.Character.CharacterBase.CharacterItem.Find(data.Id);
				UserDataManager.Character.CharacterBase.CharacterItem.Remove(item);
				UserDataManager.Character.CharacterBase.CharacterItem.Add(item);
			}
			else
			{
				var skill = UserDataManager.Character.CharacterBase.CharacterSkill.Find(data.Id);
				UserDataManager.Character.CharacterBase.CharacterSkill.Remove(skill);
				UserDataManager.Character.CharacterBase.CharacterSkill.Add(skill);
			}
		}

		private void ShowDetail(string beforeName, IDetailData data)
		{
			var character = DataContainerManager.CharacterContainer.Get(Message.FromCharacterId);
			if (character != null && character.IsSamePartyWith(UserDataManager.Character.Id)) // パーティキャラ
			{
				var labelName = this.Message.Type.GetText();

				if (character.Id == UserDataManager.Character.Id)
				{
					// Both branches play the same sound; only the wording and the re-insert
					// differ.
					UserDataManager.SoundManager.PlaySystemSound("Sound/levelup.mp3");

					var message = string.Format("[{0}]をユニーク{1}[{2}]にしました。", beforeName, labelName, data.Name);
					UserDataManager.MainView.LogView.AddMessage(message, data);

					ReplaceData(data);
				}
				else
				{
					UserDataManager.SoundManager.PlaySystemSound("Sound/levelup.mp3");

					var message = string.Format("{0}が[{1}]をユニーク{2}[{3}]にしました。", character.Name, beforeName, labelName, data.Name);
					UserDataManager.MainView.LogView.AddMessage(message, data);
				}

				// Shown both for the player and for other party members.
				DependencyUtility.Current.ShowAutoClosableDetailViewTaskAsync(data);
			}
		}
	}
}

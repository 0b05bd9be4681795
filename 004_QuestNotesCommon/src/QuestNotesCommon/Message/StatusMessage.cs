/*
 * Defines a status-change message for a target character and the consumer that applies it. The
 * consumer picks one action by Status: party membership, full recovery, level, visibility, or
 * several statuses at once. Value carries the number each action needs.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Enums;
using System.Collections.Generic;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
	public class StatusMessage : CallbackMessageBase
	{
		[DataMember]
		public List<Statuses> Statuses
		{
			get;
			set;
		}

		[DataMember]
		public Statuses Status
		{
			get;
			set;
		}

		[DataMember]
		public int Value
		{
			get;
			set;
		}

		[DataMember]
		public string TargetCharacterId
		{
			get;
			set;
		}
	}

	[ConsumerType(typeof(StatusMessage))]
	public class StatusMessageConsumer : MessageConsumerBase<StatusMessage>
	{		
		/// <summary>
		/// Unknown characters are ignored. The branches are exclusive, so only the first matching
		/// Status runs.
		/// </summary>
		public override void Invoke()
		{
			var character = DataContainerManager.CharacterContainer.Get(this.Message.TargetCharacterId);

			if (character == null)
			{
				return;
			}

			// メンバーかどうか
			if (this.Message.Status == Statuses.IsPartyMember)
			{
				ChangeIsPartyMember(character);
			}

			// 全回復
			else if (this.Message.Status == Statuses.All)
			{
				RefreshStatus(character);
			}

			// パワーアップ
			else if (this.Message.Status == Statuses.Level)
			{
				UpLevel(character);
			}

			// 可視
			else if (this.Message.Status == Statuses.IsVisible)
			{
				// Any nonzero Value makes the character visible; 0 hides it.
				character.ChangeVisible(this.Message.Value != 0);
			}

			// 複数
			else if (this.Message.FromCharacterId != UserDataManager.Character.Id && this.Message.Status == Statuses.Multi)
			{
				// Multi updates sent by the local user are skipped.
				character.ChangeStatuses(this.Message.Statuses, true);
			}
		}

		/// <summary>
		/// キャラクターのレベルを更新
		/// </summary>
		void UpLevel(Character character)
		{
			// The level-up log line is skipped when the target is the local user's own character.
			if (UserDataManager.Character.Id != character.Id)
			{
				var text = string.Format("{0} がレベルアップしました！", character.Name);

				UserDataManager.MainView.LogView.AddMessage(text, null);
			}

			character.CharacterBase.Level = this.Message.Value;

			character.RefreshRevision();
		}

		/// <summary>
		/// キャラクターの一行状態を更新
		/// </summary>
		void ChangeIsPartyMember(Character character)
		{
			// Only a Value of exactly 1 makes the character a member; 2, for example, removes it.
			character.IsPartyMember = this.Message.Value == 1;

			if (!character.IsPartyMember)
			{
				var boardObject = UserDataManager.Scene.GetBoardObject(this.Message.TargetCharacterId);

				// ボードオブジェクトが解放されたので
				if (boardObject != null)
				{
					// A character leaving the party has its board object's Follow reset, if the
					// scene has one.
					boardObject.Follow.Reset();
				}
			}
		}

		/// <summary>
		/// キャラクターの状態値を更新
		/// </summary>
		void RefreshStatus(Character character)
		{
			UserDataManager.MainView.LogView.AddMessage(character.CharacterBase.Name + " は全回復しました。", null);
			character.RefreshStatus();
			character.IsVisible = true;
			character.RefreshRevision();
			// The game state is checked only after status, visibility and revision are restored.
			UserDataManager.ActionManager.SceneState.CheckGameState();

			var boardObject = UserDataManager.Scene.GetBoardObject(this.Message.TargetCharacterId);

			if (boardObject != null)
			{
				// ビューを更新
				boardObject.View.Refresh(true);
			}
		}
	}
}

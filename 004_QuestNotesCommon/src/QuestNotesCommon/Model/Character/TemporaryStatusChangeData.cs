/*
 * Collects pending status increases and their CP cost so they can be rolled back or committed
 * together. Add applies each change to the character at once and records it. It raises Added, and
 * also SyncAdded when a level sync checkpoint threshold is crossed. Rollback reverses the changes,
 * and Commit sends them through QuestNotesClient as one message. Both then replace the character's
 * instance with a fresh one.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Character
{
	public class TemporaryStatusChangeData
	{
		public event System.EventHandler SyncAdded;

		protected virtual void OnSyncAdded()
		{
			if (SyncAdded != null)
			{
				SyncAdded(this, new System.EventArgs());
			}
		}

		public event System.EventHandler Added;

		protected virtual void OnAdded()
		{
			if (Added != null)
			{
				Added(this, new System.EventArgs());
			}
		}

		public List<Statuses> StatusChanges { get; private set; }

		public bool HasChanges
		{
			get
			{
				return StatusChanges.Any();
			}
		}

		public int TotalCP { get; private set; }

		public bool IsToCreateSyncTarget { get; private set; }

		public TemporaryStatusChangeData()
		{
			StatusChanges = new List<Statuses>();
		}

		/// <summary>
		/// Reverses the recorded status changes and takes TotalCP back off the stored CP.
		/// </summary>
		public void Rollback()
		{
			UserDataManager.Character.ChangeStatuses(StatusChanges, false);
			UserDataManager.Character.CharacterBase.PlayerCharacter.CP -= TotalCP;
			UserDataManager.Character.TemporaryStatusChangeData = new TemporaryStatusChangeData();
		}

		public void Add(Statuses status, int requireCP)
		{
			TutorialUtility.ShowTutorial(status);

			// A non-zero ActualLevel means level sync is active, so the change is refused and only
			// logged.
			if (UserDataManager.Character.ActualLevel != 0)
			{
				var message = "レベルシンク中はステータスを変更できません。";
				UserDataManager.MainView.LogView.AddMessage(message, null);
				return;
			}
			UserDataManager.Character.ChangeStatus(status, true);
			UserDataManager.Character.CharacterBase.PlayerCharacter.CP += requireCP;
			TotalCP += requireCP;
			StatusChanges.Add(status);
			// Stored CP has already risen by requireCP, so used is the value after the change and
			// used + requireCP is the value before it. For example, 100 before with a cost of 5
			// gives 95: checkpoint 5 was reached before but none after, so the counts differ.
			var used = Level.GetUsedCP(UserDataManager.Character.CharacterBase);
			var current = Level.GetAvailableCheckPoints(used).Count();
			if (Level.GetAvailableCheckPoints(used + requireCP).Count() != current)
			{
				IsToCreateSyncTarget = true;
				OnSyncAdded();
			}
			OnAdded();
		}


		public void Commit()
		{
			if (UserDataManager.MainView != null && UserDataManager.MainView.LogView != null)
			{
				UserDataManager.MainView.LogView.AddMessage("ステータスの成長を確定しました。", null);
			}
			UserDataManager.QuestNotesClient.SendMessage(
				new StatusMessage
				{
					Status = Statuses.Multi,
					Statuses = StatusChanges,
					TargetCharacterId = UserDataManager.Character.Id
				}
				, true);

			UserDataManager.Character.TemporaryStatusChangeData = new TemporaryStatusChangeData();
			if (IsToCreateSyncTarget)
			{
				TutorialUtility.ShowTutorial(Enums.TutorialType.LevelSyncCheckPoint);

				UserDataManager.MainView.LogView.AddMessage("レベルシンクのチェックポイントが作成されました。", null);
			}
		}
	}
}

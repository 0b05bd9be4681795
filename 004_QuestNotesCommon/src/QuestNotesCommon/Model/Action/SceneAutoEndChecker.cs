/*
 * Shows the ActiveEnd2 tutorial at most once, the first time Check finds no living enemies after
 * round 0 while the automatic end-scene option is on. The flag records that the attempt was made.
 * InitializeState sets it when no enemies are alive, and Clear resets it.
 */
namespace QuestNotesCommon.Model.Action
{
	using QuestNotesCommon.DataContainer;
	using QuestNotesCommon.Manager;



	public class SceneAutoEndChecker
	{
		private bool _isAttemptedAutoEndScene = false;

		public void Clear()
		{
			_isAttemptedAutoEndScene = false;
		}

		public void InitializeState()
		{
			_isAttemptedAutoEndScene = !UserDataManager.Scene.HasAliveEnemy();
		}

		public bool Check()
		{
			// A scene with no enemies at round 0 is marked as attempted, so no prompt fires in
			// later rounds.
			if (UserDataManager.Character.Board.Round == 0 && !UserDataManager.Scene.HasAliveEnemy())
			{
				_isAttemptedAutoEndScene = true;
			}
			if (!UserDataManager.Scene.HasAliveEnemy() && (UserDataManager.ConfigData.IsAutoAttemptEndScene && !_isAttemptedAutoEndScene && UserDataManager.Character.Board.Round > 0))
			{
				// Setting the flag makes later calls return false until Clear.
				_isAttemptedAutoEndScene = true;
				QuestNotesCommon.Utility.TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.ActiveEnd2);
				return true;
			}

			return false;
		}
	}
}

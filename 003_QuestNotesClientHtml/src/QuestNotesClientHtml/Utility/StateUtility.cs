/*
 * Ends the current session and rebuilds the login screen. It clears temporary board data, closes
 * and drops any client connection, and empties the root control. It then initializes the local
 * database and, when the sound manager is a script sound manager, that manager too, and only after
 * that adds the login view.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesClientHtml.View.Entrance;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Service;
using UserDataManager = QuestNotesCommon.Manager.UserDataManager;

namespace QuestNotesClientHtml.Utility
{
	public static class AppStateUtility
	{
		private static bool _loginViewLoading;

		public static void ReturnToLoginView()
		{
			UserDataManager.ClearBoardTempData();
			if (UserDataManager.QuestNotesClient != null)
			{
				UserDataManager.QuestNotesClient.CloseConnection();
				UserDataManager.QuestNotesClient = null;
			}
			// The flag is cleared by the login view's Loaded event and blocks a second rebuild
			// while one is in progress; the cleanup above still runs on every call.
			if (_loginViewLoading)
			{
				return;
			}
			_loginViewLoading = true;
			BindManager.Instance.WebView.RootControl.Clear();
			var loginView = new LoginView();
			loginView.Loaded += delegate
			{
				_loginViewLoading = false;
			};
			// db生成
			var dbManager = UserDataManager.LocalDatabaseManager as LocalDatabaseManager;
			dbManager.Initialize()
				.ContinueWith(p2 =>
				{
					// sound生成
					if (UserDataManager.SoundManager is ScriptSoundManager)
					{
						(UserDataManager.SoundManager as ScriptSoundManager)
							.Initialize()
							.ContinueWith(p =>
							{
								// view生成
								BindManager.Instance.WebView.RootControl
									.Add(loginView);
							});
					}
					else
					{
						// view生成
						BindManager.Instance.WebView.RootControl
							.Add(loginView);
					}
				});
		}
	}
}

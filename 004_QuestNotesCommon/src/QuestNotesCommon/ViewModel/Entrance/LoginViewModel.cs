/*
 * Signs a user in and loads their profile. Login runs these steps in order: authentication with a
 * loading indicator and a sound; opening Client and fetching the user; checks for deletion and
 * penalties; and, for non-administrators, a maintenance check against a downloaded text file. When
 * a step fails, a dialog is shown and the returned task completes with false. CheckUserTypeUpdated
 * runs separately and tells the caller, after a membership-type change, whether character slots
 * must be chosen.
 */
using System;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.Message;


namespace QuestNotesCommon.ViewModel.Entrance
{
	public class LoginViewModel : StructuralObjectBase
	{
		/// <summary>
		/// Used by LoadUser and CheckUserTypeUpdated, so it must be assigned before Login is
		/// called.
		/// </summary>
		public IServiceClient Client { get; set; }

		/// <summary>
		/// ログイン
		/// </summary>
		/// <param name="id"></param>
		/// <param name="password"></param>
		public Task<bool> Login(string id, string password)
		{
			var taskCompletionSource = new TaskCompletionSource<bool>();
			// The user is loaded only after authentication succeeds; otherwise the task completes
			// false without touching Client.
			Authenticate(id, password).ContinueWithOnDispatcher(p =>
			{
				if (p.Result)
				{
					
					LoadUser().PassThrough(taskCompletionSource);
				}
				else
				{
					taskCompletionSource.SetResult(false);
				}
			});
			return taskCompletionSource.Task;
		}
		/// <summary>
		/// ユーザ認証
		/// </summary>
		/// <param name="id"></param>
		/// <param name="password"></param>
		private Task<bool> Authenticate(string id, string password)
		{
			var taskSource = new TaskCompletionSource<bool>();
			var loadingId = DependencyUtility.Current.ShowLoading("Logging in...");
			UserDataManager.SoundManager.PlaySystemSound("Sound/paper.mp3", 1.0);		// ログイン音
			var authenticator = new ServiceAuthenticator();
			authenticator.AuthenticateAsync(id, password)
				.ContinueWithOnDispatcher(p =>
				{
					DependencyUtility.Current.CloseLoading(loadingId);
					// A faulted authentication is reported as a communication failure. Rejected
					// credentials instead show the ID/password error below.
					if (p.Exception != null)
					{
						const string message = "通信に失敗しました。";
						DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);
						taskSource.SetResult(false);
						return;
					}
					if (!p.Result)
					{
						ShowValidationError();
					}
					taskSource.SetResult(p.Result);
				});
			return taskSource.Task;
		}

		private void GetUserCompleted(User user, TaskCompletionSource<bool> taskSource)
		{
			// Closed without an id, because LoadUser does not keep the id of its loading
			// indicator.
			DependencyUtility.Current.CloseLoading();

			if (user == null || user.IsDeleted)
			{
				ShowValidationError();

				taskSource.SetResult(false);
				return;
			}

			//ペナルティを食らっていたら
			if (user.PenaltyType == PenaltyType.Suspend ||
				user.PenaltyType == PenaltyType.Ban)
			{
				// Suspend and Ban stop the login. PrivateOnly below only shows a warning and lets
				// the login continue.
				ShowLockError();

				taskSource.SetResult(false);
				return;
			}

			if (user.PenaltyType == PenaltyType.PrivateOnly)
			{
				ShowPrivateOnly();
			}

			// The user is stored before the maintenance check, so it stays set even if that check
			// then fails.
			UserDataManager.User = user;

			// Administrators skip the maintenance check and succeed at once.
			if (user.UserType != UserType.Administrator)
			{
				IsMaintenanceTaskAsync().PassThrough(taskSource);		//メンテナンスチェック
				return;
			}

			taskSource.SetResult(true);

		}

		public Task<bool> CheckUserTypeUpdated()
		{
			var isupdated = UserDataManager.User.TypeChangedState();
			// Returns false when no type change is reported, or when an available-id update
			// already exists.
			if (isupdated == null || UserDataManager.User.AvailableCharacterIdsUpdate != null)
			{
				return TaskUtility.False;
			}

			var message = string.Format("会員タイプが変更されました！\r\n現在の会員タイプ「{0}」\r\n\\r", QuestNotesCommon.Attribute.LabelAttribute.GetText(UserDataManager.User.UserType));

			// When slot selection is required, the task yields true once the dialog is dismissed.
			// Otherwise all slots are used, the available-id change is sent with an empty string,
			// and the result is false.
			if (UserDataManager.User.IsRequiredSelectAvailableCharacter())
			{
				message += string.Format("「{0}」は最大{1}個のスロットを利用できます。利用するキャラクタースロットを選択してください。\r\n\\r" +
										"利用キャラクタースロットの変更は1週間以内なら変更可能になります。",
										QuestNotesCommon.Attribute.LabelAttribute.GetText(UserDataManager.User.UserType),
										UserDataManager.User.UserType.GetCharacterCount());

				return DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Info)
						.ContinueWithHandled(p => true);
			}
			else
			{
				message += string.Format("キャラクタースロットが{0}個になりました！\r\n３つ目以降のスロットは左右にスクロールして選択できます。\r\n今後共QuestNotesをよろしくお願いいたします。",
												 UserDataManager.User.UserType.GetCharacterCount());

				//今回はすべて使うので、変更処理をとる
				UserDataManager.User.ChangeAvailableCharacterIdMessage(Client, "");
				return DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Info)
						.ContinueWithHandled(p => false);
			}


		}


		/// <summary>
		/// メンテナンス中表示
		/// </summary>
		private void ShowMaintenanceError()
		{
			DependencyUtility.Current.CloseLoading();
			var message = "現在メンテンナンス中です。" + Environment.NewLine + "最新情報については、QuestNotes開発Twitterで確認できます。";
			DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Caution);
		}

		/// <summary>
		/// メンテナンスチェック
		/// </summary>
		private Task<bool> IsMaintenanceTaskAsync()
		{
			var id = DependencyUtility.Current.ShowLoading("Checking ServerStatus");
			var taskSource = new TaskCompletionSource<bool>();
			DependencyUtility.Current.CreateWebClient()
				.DownloadTaskAsync(UriUtility.GetNoCacheUrl(MaintenanceUrl))
				.ContinueWithOnDispatcher(task =>
				{
					DependencyUtility.Current.CloseLoading(id);
					// A faulted or cancelled download counts as a communication failure, not as
					// maintenance.
					if (task.IsFaulted || task.IsCanceled)
					{
						const string message = "通信に失敗しました。";
						DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);
						taskSource.SetResult(false);
						return;
					}
					// Any non-empty body means maintenance; an empty body lets the login go on.
					if (!string.IsNullOrEmpty(task.Result))
					{
						ShowMaintenanceError();

						taskSource.SetResult(false);
					}
					else
					{
						taskSource.SetResult(true);
					}
				});
			return taskSource.Task;
		}
		/// <summary>
		/// Requested through UriUtility.GetNoCacheUrl by IsMaintenanceTaskAsync.
		/// </summary>
		public const string MaintenanceUrl = "https://status.example/maintenance.txt";

		/// <summary>
		/// 認証エラー表示
		/// </summary>
		private void ShowValidationError()
		{
			const string message = "ユーザーID、またはパスワードが間違っています。入力を確認してください。";
			DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);
		}

		//ペナルティ制限
		private void ShowPrivateOnly()
		{
			const string message = "このユーザーは常時プライべートモードでのログインに制限されています。ご不明な点はサポートにお問い合わせください。";
			DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Caution);
		}

		//ロック制限
		private void ShowLockError()
		{
			const string message = "このユーザーは現在ログインが制限されています。ご不明な点はサポートにお問い合わせください。";
			DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);
		}

		/// <summary>
		/// ユーザー情報読み込み
		/// </summary>
		private Task<bool> LoadUser()
		{
			var taskSource = new TaskCompletionSource<bool>();
			// GetUserAsync is called only in Open's continuation. The user arrives by callback,
			// and GetUserCompleted completes taskSource.
			Client.Open().ContinueWithOnDispatcher(startTask =>
				{
					DependencyUtility.Current.ShowLoading("Loading User Data...");
					Client.GetUserAsync(
						UserDataManager.UserId,
						UserDataManager.UserToken,
						(User user)=> GetUserCompleted(user, taskSource));
				});
			return taskSource.Task;
		}
	}
}

/*
 * Shows the signed-in user's account settings and sends each edit to the user model held by
 * UserDataManager. The constructor fills the two editable labels from the stored email address and
 * password and wires every handler, while the Loaded handler fills the read-only version, id and
 * user-type spans. Password editing is gated: the Editing handler completes a
 * TaskCompletionSource<bool> that allows or refuses the edit. After a successful change, the new
 * password is saved to local storage on every device type except Web. Withdrawal removes the
 * stored credentials and returns to the login view once its task continues on the dispatcher.
 */
using System;
using QuestNotesClientHtml.View.Common;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Attribute;
using QuestNotesClientHtml.Utility;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Dependency;
using System.Threading.Tasks;
using QuestNotesCommon.View;
using QuestNotesCommon;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.Panel.ConfigPanel
{
	public class ConfigUserView : HtmlControlBase
	{
		private HtmlElement container = null;
		private HtmlElement spanUserId = null;
		private HtmlElement spanUserType = null;
		private EditableLabelView editableLabelViewPassword = null;
		private EditableLabelView editableLabelViewMailAddress = null;
		private PhoneGapSharpCore.Document.Elements.ToggleSwitch selectMailMagazine = null;
		private HtmlElement buttonWithdraw = null;
		private HtmlElement spanVersion = null;
		private HtmlElement buttonLicense = null;


		public ConfigUserView()
		{
			// InitializeComponent must run first, because it resolves every element field from the
			// markup and each following line dereferences those fields.
			this.InitializeComponent();

			editableLabelViewMailAddress.Label = "メールアドレス:";
			editableLabelViewMailAddress.EditComepleted += editableLabelViewMailAddress_EditComepleted;

			editableLabelViewPassword.Label = "パスワード:";
			editableLabelViewPassword.InputType = InputType.Password;
			editableLabelViewPassword.Editing += editableLabelViewPassword_Editing;
			editableLabelViewPassword.EditComepleted += editableLabelViewPassword_EditComepleted;

			selectMailMagazine.Checked += checkBoxSubscribe_Checked;
			Loaded += ConfigUserView_Loaded;
			// These values are read from UserDataManager at construction time, whereas the spans
			// are filled later in the Loaded handler.
			editableLabelViewMailAddress.Text = UserDataManager.User.EmailAddress;
			editableLabelViewPassword.Text = UserDataManager.Password;
			buttonLicense.Clicked += buttonLicense_Clicked; 
			buttonWithdraw.Clicked += ButtonWithdraw_Clicked;
		}

		private void ButtonWithdraw_Clicked(object sender,HtmlElementEventArgs e)
		{
			// The "userId" key is deleted after Withdrawal's task continues on the dispatcher. The
			// "password" key is deleted only on non-Web devices, which matches where
			// editableLabelViewPassword_EditComepleted saves it.
			UserDataManager
				.User
				.Withdrawal()
				.ContinueWithIfOnDispatcher(p=>
				{
					UserDataManager.StorageManager.Delete("userId");
					if(DependencyUtility.Current.GetDeviceType() != QuestNotesCommon.Dependency.Devices.Web)
					{
						UserDataManager.StorageManager.Delete("password");
					}
					AppStateUtility.ReturnToLoginView();
				});
		}

		private void buttonLicense_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Each click opens a new text window whose text is read from the License.txt resource
			// through ResourceLoader.
			var window = new WindowView<TextWindowView>() { Title = "License" };
			var  loader = new Resoruce.ResourceLoader();
			window.WindowContent.Text = loader.Load("License.txt");
			window.Show();

		}

		/// <summary>
		/// Version, user id and user type are read when the view loads, not when it is constructed.
		/// </summary>
		private void ConfigUserView_Loaded(object sender, EventArgs e)
		{
			this.spanVersion.Text = DependencyUtility.Current.GetVersion().ToString();
			this.spanUserId.Text = UserDataManager.UserId;
			this.spanUserType.Text = LabelAttribute.GetText(UserDataManager.User.UserType);
		}

		/// <summary>
		/// The label waits on e.Value: SetResult(true) lets editing start and SetResult(false)
		/// refuses it. Simple users pass at once; everyone else must enter a password in the device
		/// prompt that equals UserDataManager.Password.
		/// </summary>
		private void editableLabelViewPassword_Editing(object sender, QuestNotesCommon.Extend.EventArgs<TaskCompletionSource<bool>> e)
		{
			if (UserDataManager.User.IsSimple)
			{
				e.Value.SetResult(true);
			}
			else
			{
				var task = DependencyUtility.Current.ShowPasswordInputViewTaskAsync();

				task.ContinueWith(taskResult =>
				{
					// A null result counts as a dismissed prompt and refuses the edit without any
					// notice.
					if (task.Result != null)
					{
						if (task.Result == UserDataManager.Password)
						{
							e.Value.SetResult(true);
						}
						else
						{
							var text = "パスワードが違います。";
							// The notification task is not awaited, so the result is set to false
							// straight after it is shown.
							DependencyUtility.Current.ShowModalNotifyTaskAsync(text,
								NotifyWindowButton.OK,
								NotifyWindowType.None);
							e.Value.SetResult(false);
						}
					}
					else
					{
						e.Value.SetResult(false);
					}
				});

			}
		}

		private void editableLabelViewMailAddress_EditComepleted(object sender, QuestNotesCommon.Extend.EventArgs<string> e)
		{
			// When the attempt reports false, the label is reset on the dispatcher to the model's
			// current address, so the rejected value is not left on screen.
			UserDataManager.User.AttemptToChangeEmailAddress(e.Value).ContinueWithOnDispatcher(p =>
			{
				if (!p.Result)
				{
					editableLabelViewMailAddress.Text = UserDataManager.User.EmailAddress;
				}			
			});
		}

		private void editableLabelViewPassword_EditComepleted(object sender, QuestNotesCommon.Extend.EventArgs<string> e)
		{
			// AttemptToChangePassword runs on every device because it is evaluated first; the new
			// value is saved under "password" only when it succeeds and the device is not Web.
			if (UserDataManager.User.AttemptToChangePassword(e.Value) && DependencyUtility.Current.GetDeviceType() != Devices.Web)
			{
				UserDataManager.StorageManager.Save("password", e.Value);
			}
		}

		private void checkBoxSubscribe_Checked(object sender, HtmlElementEventArgs e)
		{
			// Forwards the toggle's current IsChecked value on every Checked event.
			UserDataManager.User.ChangeCanSendNewsLetter(this.selectMailMagazine.IsChecked);

		}

		/// <summary>
		/// Required メソッド スタイル エディタを使用して変更しないでください。
		/// コード エディタを使用してこのメソッドの内容を変更してください。
		/// </summary>
		private void InitializeComponent()
		{
			this.container = FindElement("container");
			this.spanUserId = FindElement("spanUserId");
			this.spanUserType = FindElement("spanUserType");
			this.editableLabelViewPassword = FindControl<EditableLabelView>("editableLabelViewPassword");
			this.editableLabelViewMailAddress = FindControl<EditableLabelView>("editableLabelViewMailAddress");
			this.selectMailMagazine = FindElement<PhoneGapSharpCore.Document.Elements.ToggleSwitch>("selectMailMagazine");
			this.buttonWithdraw = FindElement("buttonWithdraw");
			this.spanVersion = FindElement("spanVersion");
			this.buttonLicense = FindElement("buttonLicense");
		}
	}
}

/*
 * Drives the entrance screen. On load it builds a LoginViewModel seeded with the stored
 * credentials, starts the title sound, checks for a newer version and shows the news popup. The
 * start area logs in with the stored account. When no user id is stored, it first shows the terms
 * dialog and registers a generated account through the view model. Login opens a fresh service
 * client and, on non-web devices, asks for confirmation before switching accounts. It then saves
 * the credentials, checks whether the user type changed and shows character selection, which on
 * success replaces this view with the main layout. Failure paths close the connection and call the
 * script function changeEnable with "enable".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using QuestNotesCommon.ViewModel.Entrance;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Model.Service;
using QuestNotesClientHtml.Extend;
using QuestNotesClientHtml.View.Entrance.AvailableSelect;
using QuestNotesClientHtml.Model;
using QuestNotesCommon.Model.Client;



namespace QuestNotesClientHtml.View.Entrance
{
    public class LoginView : HtmlControlBase
    {
        HtmlElement divUserId;
        TextBox textName;
        TextBox textPass;
        Button buttonLogin;
        Button buttonRegister;
        HtmlElement popTarget;
        HtmlElement divStart;
        HtmlElement divSwitch;
        HtmlElement spanVersion;
        HtmlElement spanCopyRight;


        /// <summary>
        /// Typed view of DataContext. The as cast yields null while DataContext is unset or of
        /// another type; LoginView_Loaded is where this view assigns it.
        /// </summary>
        public LoginViewModel ViewModel
        {
            get
            {
                return this.DataContext as LoginViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public LoginView()
        {
            this.Loaded += LoginView_Loaded;

            // Element fields are looked up here, so the event wiring below has to follow this
            // call.
            InitializeComponent();


            textName.KeyUp += textName_KeyUp;
            textPass.KeyUp += textPass_KeyUp;

            divStart.Clicked += DivStart_Clicked;
            divSwitch.Clicked += DivSwitch_Clicked;
            buttonRegister.Clicked += buttonRegister_Clicked;

            // The version label is filled only outside the web build.
            if (QuestNotesCommon.Dependency.DependencyUtility.Current.GetDeviceType() != Devices.Web)
            {
                spanVersion.Text = "v "+ QuestNotesCommon.Dependency.DependencyUtility.Current.GetVersion().ToString();
            }
            spanCopyRight.Text = $"{"(C)2018 Project Quest Notes. All Right Reserved."}";

        }

        /// <summary>
        /// Toggles between the stored-account start and the manual login form. If the form is
        /// visible and about to hide, the stored userId/password are put back into the view model.
        /// If it is about to appear, the fields are cleared so the user types new credentials. The
        /// flag is flipped only after the fields are set.
        /// </summary>
        private void DivSwitch_Clicked(object sender, HtmlElementEventArgs e)
        {
            if (ViewModel.IsLoginFormVisible )
            {
                ViewModel.UserId = UserDataManager.StorageManager.Load("userId");
                ViewModel.Password = UserDataManager.StorageManager.Load("password");
            }
            else
            {
                ViewModel.UserId = "";
                ViewModel.Password = "";
            }
            ViewModel.IsLoginFormVisible = !ViewModel.IsLoginFormVisible;
        }

        /// <summary>
        /// With no stored user id, starting plays a sound and shows the terms dialog with its
        /// accept checkbox. When the dialog closes, it registers a generated account before logging
        /// in. With a stored id it logs in directly.
        /// </summary>
        private void DivStart_Clicked(object sender, HtmlElementEventArgs e)
        {
            if (string.IsNullOrEmpty(ViewModel.CurrentUserId))
            {
                UserDataManager.SoundManager.PlaySystemSound("Sound/paper.mp3");
                ShowTermWindow().ContinueWithIfOnDispatcher(p =>
                {



                    // RegisterAsSimple opens base.Client, so a service client has to be assigned
                    // first.
                    ViewModel.Client = DependencyUtility.Current.CreateService();


                    // RegisterAsSimple writes the generated id and password into UserId/Password,
                    // which Login then sends.
                    ViewModel.RegisterAsSimple().ContinueWithIfOnDispatcher(p2=>
                    {
                        Login();
                    });
                });
            }
            else

                Login();
        }

        /// <summary>
        /// Resolves with the dialog result: true from the accept button, false from cancel.
        /// </summary>
        private Task<bool?> ShowTermWindow()
        {
            var dialog = new TermView() { HasCheckBox = true };

            return dialog.Show();
        }

        private void buttonRegister_Clicked(object sender, HtmlElementEventArgs e)
        {
            Register();

        }

        /// <summary>
        /// Enter in the password box blurs it after a delay, and the continuation then logs in.
        /// </summary>
        private void textPass_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                textPass.DelayBlur().ContinueWith(p =>
                {
                    Login();
                });
            }
        }



        /// <summary>
        /// Enter in the name box only blurs it; login is started from the password box.
        /// </summary>
        private void textName_KeyUp(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == KeyCode.Enter)
            {

                textName.Blur();
            }
        }


        /// <summary>
        /// The view model constructor reads CurrentUserId from storage. UserId/Password are
        /// prefilled from the same store so a stored account can log in without typing.
        /// </summary>
        private void LoginView_Loaded(object sender, EventArgs e)
        { 
            var viewModel = new LoginViewModel();
            viewModel.UserId = UserDataManager.StorageManager.Load("userId");
            viewModel.Password = UserDataManager.StorageManager.Load("password");
            this.DataContext = viewModel;
            UserDataManager.SoundManager.Play(DependencyUtility.Current.GetResourcePath("Sound/title.mp3"), true, "__system", 1, true);


            // If the checker reports a newer version, the user is told to update and the
            // version-up page opens after OK. The login button text is also changed and the form
            // is disabled through changeEnable. Separately, when the old-client flag is set, a
            // notice says startup stays private until the new version is released.
            VersionChecker.Check().ContinueWithOnDispatcher(p =>
            {
                if (p.Result)
                {
                    string mess = "最新のバージョンに更新してください。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(mess, NotifyWindowButton.Ok, NotifyWindowType.Information).ContinueWithOnDispatcher(p2 =>
                    {
                        DependencyUtility.GetContext<DependencyContextBase>().OpenVersionUpPage();
                    });
                    buttonLogin.Text = "更新してください";
                    this.Invoke("changeEnable", "disable");
                }

                if (UserDataManager.IsOldClient)
                {
                    string mess = "最新のバージョンの公開準備中です。配信開始されるまでの間は「常時プライベート」での起動になります。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(mess, NotifyWindowButton.Ok, NotifyWindowType.Information);
                }
            });

            // The news popup is shown on every load, independent of the version check.
            var newsView = new NewsView();
            newsView.Show();


        }


        [ScriptCallable(typeof(ScriptCaller<LoginView>))]
        public void Register()
        {
            var view = new RegisterUserView();
            view.Show();
        }


        /// <summary>
        /// Each attempt creates a new service client on the model. After success it is handed on to
        /// the next steps; on refusal or failure it is closed here.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<LoginView>))]
        public void Login()
        {
            var model = this.DataContext as LoginViewModel;

            model.Client = DependencyUtility.Current.CreateService();
                

            model.Login(model.UserId, model.Password).ContinueWithOnDispatcher(taskLoginResult =>
                {

                    if (taskLoginResult.Result)
                    {
                        // Confirmation is asked only on non-web devices when a stored id exists
                        // and differs from the id being used. For example, stored "abc" and typed
                        // "xyz" prompts, while typed "abc", or no stored id, goes straight to
                        // success.
                        if (DependencyUtility.Current.GetDeviceType() != Devices.Web && 
                            !string.IsNullOrEmpty(model.CurrentUserId) &&
                            model.CurrentUserId!=model.UserId)
                        {
                        
                            var task = DependencyUtility.Current.ShowModalNotifyTaskAsync("アカウントを切り替えてログインを行ってよろしいですか？（切り替え前のアカウントのID/パスワードを覚えておかないと、切り替え前のアカウントでログインができなくなります）", NotifyWindowButton.OkCancel, NotifyWindowType.Warning);

                            task.ContinueWithOnDispatcher(p =>
                            {

                                // Any result other than true (cancel or dismiss) closes the new
                                // connection and re-enables the form.
                                if (p.Result != true)
                                {
                                    model.Client.CloseConnection();
                                    this.Invoke("changeEnable", "enable");
                                    return;
                                }

                                // Save UserId and Password
                                OnLoginSuccess();

                            });


                        }
                        else
                        {

                            // Save UserId and Password
                            OnLoginSuccess();
                        }
                    }
                    else
                    {
                        // Failed login: close the client opened for this attempt and re-enable the
                        // form.
                        model.Client.CloseConnection();
                        this.Invoke("changeEnable", "enable");
                    }
                


            });

        }

        /// <summary>
        /// Credentials are saved before the user type check. The login client is closed only after
        /// that check finishes, because AvailableSelectView may use it.
        /// </summary>
        private void OnLoginSuccess()
        {
            var model = this.DataContext as LoginViewModel;

            SaveUserInfo(model);
           

            CheckUSerTypeUpdated().ContinueWithOnDispatcher(p =>
            {
                model.Client.CloseConnection();
                ShowSelectView();

            });
        }


        /// <summary>
        /// The returned task completes with true when no update was found or the selection dialog
        /// returned true, and false otherwise. OnLoginSuccess continues on either value.
        /// </summary>
        private Task CheckUSerTypeUpdated()
        {
            var model = this.DataContext as LoginViewModel;
            var taskSource = new TaskCompletionSource<bool>();

            model.CheckUserTypeUpdated().ContinueWithOnDispatcher(taskCheckResult =>
            {

                if (taskCheckResult.Result)
                {
                    // アップデートされていた場合

                    // 公開のClientを仲介にしてAvailabelを表示
                    UserDataManager.QuestNotesClient = model.Client;
                    // The model's client is published through UserDataManager.QuestNotesClient
                    // while the dialog is open and cleared after it closes.
                    var p = new AvailableSelectView(model.Client, false);
                    p.Show().ContinueWith(task =>
                    {
                        UserDataManager.QuestNotesClient = null;
                        // A null or false dialog result both count as false.
                        taskSource.SetResult(task.Result == true);
                    });

                }
                else
                {
                    // 変わっていない場合そのままCharacterView
                    taskSource.SetResult(true);

                }

            });

            return taskSource.Task;
        }

        /// <summary>
        /// The password is persisted only on non-web devices; on the web only the id is kept.
        /// </summary>
        private static void SaveUserInfo(LoginViewModel model)
        {
            UserDataManager.StorageManager.Save("userId", model.UserId);
            if (DependencyUtility.Current.GetDeviceType() != Devices.Web)
            {
                UserDataManager.StorageManager.Save("password", model.Password);
            }
        }

        /// <summary>
        /// On a true result this view removes itself from the root and adds the main layout.
        /// Otherwise it closes and clears the shared UserDataManager.QuestNotesClient and
        /// re-enables the form.
        /// </summary>
        private void ShowSelectView()
        {
            var view = new CharacterSelect.CharacterSelectView();

            view.Show().ContinueWithOnDispatcher(taskSelectCharacterResult =>
            {

                if (taskSelectCharacterResult.Result == true)
                {
                    BindManager.Instance.WebView.RootControl.Remove(this);
                    BindManager.Instance.WebView.RootControl.Add(new Main.LayoutRootView());
                }
                else
                {
                    UserDataManager.QuestNotesClient.CloseConnection();
                    UserDataManager.QuestNotesClient = null;
                    this.Invoke("changeEnable", "enable");
                }
            });


        }

        /// <summary>
        /// Binds the fields to elements by id; the handlers wired in the constructor use these
        /// fields.
        /// </summary>
        private void InitializeComponent()
        {
            divUserId = this.FindElement("divUserId");
            textName = this.FindElement<TextBox>("textName");
            textPass = this.FindElement<TextBox>("textPass");
            buttonLogin = this.FindElement<Button>("buttonLogin");
            buttonRegister = this.FindElement<Button>("buttonRegister");
            popTarget = this.FindElement("popTarget");
            divStart = this.FindElement("divStart");
            divSwitch = this.FindElement("divSwitch");
            spanVersion = this.FindElement("spanVersion");
            spanCopyRight = this.FindElement("spanCopyRight");
        }
    }


}

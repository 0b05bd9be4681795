/*
 * Client-side login view model that adds bindable login state and a one-step simple registration
 * to the shared LoginViewModel. The constructor reads the stored userId as CurrentUserId and turns
 * on the manual login form and manual registration only for the web build. RegisterAsSimple opens
 * base.Client, checks that a randomly generated id is unused and posts it to the registration
 * service. On success it saves the returned password with the id, both in storage and in
 * UserId/Password. The returned task completes true only on that success path. Each failure closes
 * the loading indicator, shows an error notice and completes false.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.View;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Entrance
{
    public class LoginViewModel : QuestNotesCommon.ViewModel.Entrance.LoginViewModel
    {
        /// <summary>
        /// UserId and Password start empty; LoginView fills them from storage after construction.
        /// </summary>
        public LoginViewModel()
        {
            this.Password = "";
            this.UserId = "";
            this.CurrentUserId = UserDataManager.StorageManager.Load("userId");
            this.IsLoginFormVisible = DependencyUtility.Current.GetDeviceType() == Devices.Web;
            this.CanRegisterAsManual = DependencyUtility.Current.GetDeviceType() == Devices.Web;
        }

        public Task<bool> RegisterAsSimple()
        {
            // A GUID in "N" format is 32 hex digits with no hyphens, and Remove(12) keeps only the
            // first 12, so the id is always 12 hex characters.
            var userId = Guid.NewGuid().ToString("N").Remove(12);
            var taskSource = new TaskCompletionSource<bool>();
            // The loading id is kept so each completion path closes this same indicator.
            var loadingId= DependencyUtility.Current.ShowLoading("Register..");

            // Callback for GetUserAsync. A null user means the id is free, so registration
            // proceeds; any existing user is treated as failure.
            Action<User> createUserIfUserIsNull = (user) =>
            {
                if (user == null)
                {
                    IWebClient webclient = DependencyUtility.Current.CreateWebClient();
                    webclient.Headers.Add("id", userId);
                    webclient.Headers.Add("device", DevicesExtend.GetDeviceId(DependencyUtility.Current.GetDeviceType()));
                    webclient.UploadTaskAsync("https://www.register-service.example/Api/simpleregister.ashx", "none").ContinueWithOnDispatcher(result =>
                     {

                         // An exception or an empty response body counts as a failed registration.
                         if (result.Exception != null || string.IsNullOrEmpty(result.Result))
                         {
                             DependencyUtility.Current.CloseLoading(loadingId);
                             string messageRegisterError = "登録に失敗しました。";
                             DependencyUtility.Current.ShowModalNotifyTaskAsync(messageRegisterError);
                             taskSource.SetResult(false);
                             return;
                         }

                         // 登録に成功したらIDとPASSWORDを保存
                         UserDataManager.StorageManager.Save("userId", userId);
                         UserDataManager.StorageManager.Save("password", result.Result); // passは自動生成されたもの

                        // 表示用に保存
                        UserId = userId;
                         // The response body is the generated password.
                         Password = result.Result;
                         DependencyUtility.Current.CloseLoading(loadingId);
                         taskSource.SetResult(true);
                         return;


                     });

                    // Returns without completing the task; the upload continuation above completes
                    // it.
                    return;
                }
               

                // 失敗
              DependencyUtility.Current.CloseLoading(loadingId);
                string message = "登録に失敗しました。";
                DependencyUtility.Current.ShowModalNotifyTaskAsync(message);
                taskSource.SetResult(false);
            };


            // The user lookup runs only after the connection opens. The caller has to assign
            // base.Client first, as LoginView does.
            base.Client.Open().ContinueWithHandled(task =>
            {
                base.Client.GetUserAsync(userId, null, createUserIfUserIsNull);
            });


            // Completed by the callbacks above, not before this return.
            return taskSource.Task;
           
        }

        private bool CanRegisterAsManualField;
        /// <summary>
        /// Each bindable property below raises PropertyChanged only when the value actually
        /// changes, so assigning the same value again notifies nothing.
        /// </summary>
        [Bindable]
        public bool CanRegisterAsManual
        {
            get
            {
                return CanRegisterAsManualField;
            }
            set
            {
                if (this.CanRegisterAsManualField != value)
                {
                    this.CanRegisterAsManualField = value;
                    this.RaisePropertyChanged(Capitalize.With("CanRegisterAsManual"));
                }
            }
        }

        private bool IsLoginFormVisibleField;
        [Bindable]
        public bool IsLoginFormVisible
        {
            get
            {
                return IsLoginFormVisibleField;
            }
            set
            {
                if (this.IsLoginFormVisibleField != value)
                {
                    this.IsLoginFormVisibleField = value;
                    this.RaisePropertyChanged(Capitalize.With("IsLoginFormVisible"));
                }
            }
        }

        private string PasswordField;
        [Bindable]
        public string Password
        {
            get
            {
                return PasswordField;
            }
            set
            {
                if (this.PasswordField != value)
                {
                    this.PasswordField = value;
                    this.RaisePropertyChanged(Capitalize.With("Password"));
                }
            }
        }

        private string UserIdField;
        [Bindable]
        public string UserId
        {
            get
            {
                return UserIdField;
            }
            set
            {
                if (this.UserIdField != value)
                {
                    this.UserIdField = value;
                    this.RaisePropertyChanged(Capitalize.With("UserId"));
                }
            }
        }

        /// <summary>
        /// LoginView tests this with IsNullOrEmpty to decide whether to register first and whether
        /// an account switch needs confirming.
        /// </summary>
        private string CurrentUserIdField;
        [Bindable]
        public string CurrentUserId
        {
            get
            {
                return CurrentUserIdField;
            }
            set
            {
                if (this.CurrentUserIdField != value)
                {
                    this.CurrentUserIdField = value;
                    this.RaisePropertyChanged(Capitalize.With("CurrentUserId"));
                }
            }
        }






    }

}

/*
 * Holds the user registration form as change-notifying properties whose attributes state the
 * validation rules, and performs the sign-up through RegisterUser. RegisterUser opens the service
 * client and asks the server whether the user id already exists. If it does not, it posts the
 * credentials as request headers through a web client. The returned task gives true once the
 * success dialog is dismissed, and false when the id is taken or the upload fails. A loading
 * indicator is shown at the start and closed on each of these outcomes.
 */
using System;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using System.Runtime.Serialization;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel.Entrance
{
    public class RegisterUserViewModel : StructuralObjectBase
    {
        /// <summary>
        /// The string fields start as empty strings rather than null, and the newsletter option
        /// starts off.
        /// </summary>
        public RegisterUserViewModel()
        {
            EmailAddress = "";
            UserId = "";
            Password = "";
            PasswordConfirm = "";
            IsReceivedNewsLetter = false;
        }

        /// <summary>
        /// The Equal(true) attribute means validation passes only when the terms are accepted.
        /// </summary>
        private bool IsAcceptTermsField;

        /// <summary>
        ///     利用規約に同意するかどうかを表す値
        /// </summary>
        [DataMember]
        [Equal(true, Message = "規約に同意してください。")]
        public bool IsAcceptTerms
        {
            get { return IsAcceptTermsField; }
            set
            {
                // Like every setter in this class, it raises PropertyChanged only when the value
                // actually changes, so assigning the same value sends no notification.
                if (IsAcceptTermsField != value)
                {
                    IsAcceptTermsField = value;
                    RaisePropertyChanged(Capitalize.With("IsAcceptTerms"));
                }
            }
        }

        private bool IsReceivedNewsLetterField;

        /// <summary>
        ///     ニュースレターを受け取る場合はtrue、否定の場合はfalse。
        /// </summary>
        [DataMember]
        public bool IsReceivedNewsLetter
        {
            get { return IsReceivedNewsLetterField; }
            set
            {
                if (IsReceivedNewsLetterField != value)
                {
                    IsReceivedNewsLetterField = value;
                    RaisePropertyChanged(Capitalize.With("IsReceivedNewsLetter"));
                }
            }
        }

        /// <summary>
        /// The attributes allow the email address to be empty, but when present it must be in email
        /// format and at most 200 characters.
        /// </summary>
        private string EmailAddressField;

        /// <summary>
        ///     メールアドレス
        /// </summary>
        [DataMember]
        [EmailAddress(Message = "メールアドレスの形式が正しくありません。", CanEmpty = true)]
        [ValueLength(200, Message = "メールアドレスは200文字以下で入力してください。")]
        public string EmailAddress
        {
            get { return EmailAddressField; }
            set
            {
                if (EmailAddressField != value)
                {
                    EmailAddressField = value;
                    RaisePropertyChanged(Capitalize.With("EmailAddress"));
                }
            }
        }

        /// <summary>
        /// The user id must be 3 to 50 characters and half-width alphanumeric; ValueLength takes
        /// the maximum first and the minimum second.
        /// </summary>
        private string UserIdField;

        /// <summary>
        ///     ユーザーのID
        /// </summary>
        [DataMember]
        [ValueLength(50, 3, Message = "ユーザーIDは3文字以上50文字以下で入力してください。")]
        [HalfWidthAlphanumeric(Message = "ユーザーIDは半角英数で入力してください。")]
        public string UserId
        {
            get { return UserIdField; }
            set
            {
                if (UserIdField != value)
                {
                    UserIdField = value;
                    RaisePropertyChanged(Capitalize.With("UserId"));
                }
            }
        }

        /// <summary>
        /// SameValue compares this value with the Password property, so the two entries must match.
        /// </summary>
        private string PasswordConfirmField;

        /// <summary>
        /// パスワード再入力
        /// </summary>
        [DataMember]
        [SameValue("Password", Message = "パスワードが一致しません。")]
        public string PasswordConfirm
        {
            get { return PasswordConfirmField; }
            set
            {
                if (PasswordConfirmField != value)
                {
                    PasswordConfirmField = value;
                    RaisePropertyChanged(Capitalize.With("PasswordConfirm"));
                }
            }
        }

        /// <summary>
        /// By the same ValueLength order, the password must be 4 to 50 characters.
        /// </summary>
        private string PasswordField;

        /// <summary>
        ///     ログインパス
        /// </summary>
        [DataMember]
        [ValueLength(50, 4, Message = "パスワードは4文字以上で入力してください。")]
        public string Password
        {
            get { return PasswordField; }
            set
            {
                if (PasswordField != value)
                {
                    PasswordField = value;
                    RaisePropertyChanged(Capitalize.With("Password"));
                }
            }
        }

        /// <summary>
        /// The credentials come in as parameters; the method does not read this instance's
        /// properties.
        /// </summary>
        public Task<bool> RegisterUser(IServiceClient client, string id, string password, string mailAddress, bool isReceive)
        {
            var taskSource = new TaskCompletionSource<bool>();

            // The indicator is shown before any network call, and each outcome branch below closes
            // it with this id.
            var loadingId = DependencyUtility.Current.ShowLoading("Register..");

            Action<User> createUserIfUserIsNull = delegate(User user)
            {
                // A null user means no account has this id yet, so registration goes ahead.
                if (user == null)
                {
                    var webClient = DependencyUtility.Current.CreateWebClient();

                    webClient.Headers.Add("id", id);
                    webClient.Headers.Add("password", password);
                    // The mail header is sent only for a non-empty address, which matches the form
                    // allowing an empty email.
                    if (!string.IsNullOrEmpty(mailAddress))
                    {
                        webClient.Headers.Add("mail", mailAddress);
                    }

                    // The flag is sent as its bool text, "True" or "False".
                    webClient.Headers.Add("isReceive", isReceive.ToString());
                    webClient.Headers.Add("device", DependencyUtility.Current.GetDeviceType().GetDeviceId());

                    // The request body is the fixed text "none"; all registration data travels in
                    // the headers.
                    var registerTask = webClient.UploadTaskAsync("https://www.game-host.example/Api/register.ashx", "none");

                    // On success the indicator is closed and the message is shown. The task
                    // completes with true only after the dialog is dismissed.
                    Action onSccess = () =>
                                      {
                                          DependencyUtility.Current.CloseLoading(loadingId);

                                          const string message2 = "新規ユーザーを登録しました。";

                                          DependencyUtility.Current.ShowModalNotifyTaskAsync(message2, NotifyWindowButton.OK,
                                              NotifyWindowType.Info)
                                              .ContinueWithHandled(task => taskSource.SetResult(true));
                                      };

                    registerTask.ContinueWithOnDispatcher(result =>
                    {
                        // A failed upload completes the task with false rather than faulting it.
                        if (result.Exception != null)
                        {
                            DependencyUtility.Current.CloseLoading(loadingId);

                            const string message2 = "登録に失敗しました。";
                            DependencyUtility.Current.ShowModalNotifyTaskAsync(message2, NotifyWindowButton.OK,
                                NotifyWindowType.Error);
                            taskSource.SetResult(false);
                        }
                        else
                        {
                            onSccess();
                        }
                    });
                }
                else
                {
                    // An existing user with this id ends the registration with false, and no
                    // upload is made.
                    DependencyUtility.Current.CloseLoading(loadingId);

                    const string message = "既に同一ユーザーIDが使用されています。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK,
                        NotifyWindowType.Error);
                    taskSource.SetResult(false);
                }
            };

            // The existence check runs only inside the continuation of Open, so the client is
            // opened first. The callback decides whether to register.
            client.Open().ContinueWithHandled(task =>
            {
                // サーバーから、指定IDのユーザーが存在するかどうかを確認する。
                client.GetUserAsync(id, null, createUserIfUserIsNull);
            });

            return taskSource.Task;
        }
    }
}

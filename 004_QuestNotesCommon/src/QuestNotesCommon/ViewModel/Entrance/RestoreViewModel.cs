/*
 * Holds the mail address for account recovery and sends a request either to resend the user ID or
 * to reset the password. The address is checked by the EmailAddress attribute and raises change
 * notification. Resotre sends the request without waiting for a reply, then shows a confirmation
 * dialog.
 */
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.View;
using System.Runtime.Serialization;

namespace QuestNotesCommon.ViewModel.Entrance
{
    public class RestoreViewModel : StructuralObjectBase
    {
        #region プロパティ

        [DataMember, EmailAddress(Message = "メールアドレスが正しくありません。")]
        public string MailAddress
        {
            get { return _mailAddress; }
            set
            {
                if (_mailAddress == value) return;
                _mailAddress = value;
                // Raised only on an actual change, because the equality check above skips
                // same-value sets.
                RaisePropertyChanged(Capitalize.With("MailAddress"));
            }
        }
        private string _mailAddress;
        #endregion

        #region リソースID

        /// <summary>
        /// Resource keys for the mail field and the user-ID flag.
        /// </summary>
        public const string MailAddressHeader = "mail";
        public const string IsUserIdHeader = "userId";
        #endregion

        #region ユーザ情報修復

        public Task Resotre(IServiceClient client, bool isUserId)
        {
            var message2 = new Message.UserRestoreMessage()
            {
                MailAddress = MailAddress
            };
            // isUserId picks the restore type: true asks for the user ID, false for a password
            // reset.
            if (isUserId)
            {
                message2.UserRestoreType = UserRestoreType.UserId;
            }
            else
            {
                message2.UserRestoreType = UserRestoreType.ResetPassword;
            }
            // Sent without waiting for a reply, so the confirmation dialog appears whether or not
            // the request succeeds. The task returned is that dialog's task.
            client.SendMessage(message2, false);
            //ダイアログを出す
            const string message = "指定したメールアドレスに情報を送信しました。";
            return DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Info);
        }

        #endregion
    }
}

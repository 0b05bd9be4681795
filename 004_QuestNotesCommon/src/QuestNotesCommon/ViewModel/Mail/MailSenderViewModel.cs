/*
 * Backs the mail composer. It builds the address list from accepted friends who are player
 * characters, checks whether an item may be attached, and sends a SendMailMessage through the
 * shared client after a confirm dialog. SendMail calls the private SendMailMessage only when the
 * user chooses OK. Its task tells the caller whether the mail went out.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Model.Entity;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using System.Threading.Tasks;
using QuestNotesCommon.View;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.ViewModel.Mail
{
    public class MailSenderViewModel
    {
        /// <summary>
        /// The mapping copies only Id and CharacterBase into new Character objects. The sequence is
        /// lazy, so the friend list is read when the caller enumerates it.
        /// </summary>
        public IEnumerable<Model.Entity.Character> GetAddressList()
        {
            return UserDataManager.Character.
                CharacterBase.PlayerCharacter.CharacterFriend.
                Where(p => p.PlayerCharacterTarget.CharacterBase.IsPlayerCharacter).
                Where(p => p.IsAccepted).
                Select(p => new Model.Entity.Character() { Id = p.PlayerCharacterTarget.Id, CharacterBase = p.PlayerCharacterTarget.CharacterBase});
        }

        /// <summary>
        /// The checks run in order and the first failure wins. The level gate is skipped for master
        /// characters, so a level 3 master passes, and it writes to the log view. The temp and
        /// exclusive checks show an error dialog without waiting for it to close.
        /// </summary>
        public bool CanSendAttachment(CharacterItem item)
        {
            if (!UserDataManager.Character.CharacterBase.IsMaster() && UserDataManager.Character.CharacterBase.Level < 5)
            {
                UserDataManager.MainView.LogView.AddMessage("贈り物はレベル5以上にならないと利用できません。");
                return false;
            }

            if (item.IsTemp || item.IsTempDelete)
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("クエスト中に取得したアイテムは贈り物にできません。", NotifyWindowButton.OK, NotifyWindowType.Error);
                return false;
            }

            if (item.IsExclusive)
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("このアイテムは贈り物にできません。", NotifyWindowButton.OK, NotifyWindowType.Error);
                return false;
            }

            return true;
        }

        //送信
        public Task<bool> SendMail(string to,string content,IDetailData attachment)
        {
            if (string.IsNullOrEmpty(to))
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("宛先を入力してください", NotifyWindowButton.OK, NotifyWindowType.Error);
                return TaskUtility.False;
            }

            // The task completes true only after OK, the send and the log line, and completes
            // false on cancel. A null or empty address returns false before any dialog is shown.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            DependencyUtility.Current.ShowModalNotifyTaskAsync("送信しますか？", NotifyWindowButton.OKCancel, NotifyWindowType.Info).
                ContinueWithOnDispatcher(result =>
                {
                    if (result.Result == true)
                    {
                        SendMailMessage(to, content, attachment);
                        UserDataManager.MainView.LogView.AddMessage("メールを送信しました。");
                        taskSource.SetResult(true);
                    }
                    else
                    {
                        taskSource.SetResult(false);
                    }
                });

            return taskSource.Task;
        }

        static void SendMailMessage(string to, string content, IDetailData attachment)
        {
            var sendMessage = new SendMailMessage();
            sendMessage.Mail.To = to;
            sendMessage.Mail.Content = content;
            // Without an attachment, AttachedItemId keeps whatever value the new message starts
            // with.
            if (attachment != null) sendMessage.Mail.AttachedItemId = attachment.Id;

            UserDataManager.QuestNotesClient.SendMessage(sendMessage);
        }
    }
}

/*
 * Keeps a stack of incoming mail and talk notifications and shows the newest one. ShowMessage
 * removes any entry with the same ID and pushes the new one on top, raising Added. Closing the
 * shown entry raises Added again for the one beneath it, or Removed when none are left. Closing
 * can come from an auto-close timer, ShowDetail or Cancel, and all three go through Close. Timer
 * callbacks run on the dispatcher, so the list is changed there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    /// <summary>
    /// 通知ビュー(メール・トークの着信通知)のビューモデルです。
    /// 最後に届いた通知を表示し、それが閉じられると残っている前の通知を表示します。
    /// </summary>
    public class NotifyViewModel
    {
        /// <summary>
        /// Entries are kept in arrival order, and the last one is the one on screen. IDs stay
        /// unique because ShowMessage removes duplicates first.
        /// </summary>
        private readonly List<NotifySystemMessage> _messages = new List<NotifySystemMessage>();

        /// <summary>
        /// 通知を表示したときに発生します。
        /// </summary>
        public event EventHandler<EventArgs<NotifySystemMessage>> Added;

        /// <summary>
        /// 表示する通知がなくなったときに発生します。
        /// </summary>
        public event EventHandler Removed;

        /// <summary>
        /// 表示している通知を取得します。
        /// </summary>
        public NotifySystemMessage CurrentMessage
        {
            // Null when no notification is pending.
            get { return this._messages.LastOrDefault(); }
        }

        /// <summary>
        /// 通知を表示します。同じIDの通知は新しい内容に置き換えます。
        /// </summary>
        /// <param name="id">通知のID(メールならメールのID)</param>
        /// <param name="type">通知アイコンの種類</param>
        /// <param name="character">送り主のキャラクター</param>
        /// <param name="content">内容</param>
        /// <param name="closeMilliseconds">自動で閉じるまでのミリ秒、0なら閉じない</param>
        /// <param name="action">詳細を開いたときの処理、nullなら種類ごとの既定の画面を開く</param>
        public void ShowMessage(string id, NotifyIconType type, Character character, string content, int closeMilliseconds = 0, Action action = null)
        {
            // A repeated ID leaves its old position even when it sat below others. For example,
            // [A, B] and a new A become [B, A'].
            this._messages.RemoveAll(p => p.Id == id);
            var message = new NotifySystemMessage
            {
                Id = id,
                NotifyIconType = type,
                Character = character,
                Content = content,
                Action = action,
            };
            this._messages.Add(message);
            this.OnAdded(message);

            if (closeMilliseconds > 0)
            {
                // The timer holds this message instance, not its ID. If a same-ID message has
                // replaced it by then, Close finds nothing to remove and leaves the replacement
                // alone.
                UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(closeMilliseconds))
                    .ContinueWithOnDispatcher(p => this.Close(message));
            }
        }

        /// <summary>
        /// 表示している通知を閉じ、その詳細(メール・トーク画面)を開きます。
        /// </summary>
        public void ShowDetail()
        {
            var message = this.CurrentMessage;
            if (message == null)
            {
                return;
            }
            // Closing first makes the next notification (or Removed) be raised before the detail
            // screen opens.
            this.Close(message);

            // An explicit action takes precedence over the per-type default screens.
            if (message.Action != null)
            {
                message.Action();
            }
            else if (message.NotifyIconType == NotifyIconType.Mail)
            {
                // The mail is looked up by the notification's ID. If it is no longer in the user's
                // mail, nothing opens, but the notification is still closed.
                var mail = UserDataManager.User.Mail.FirstOrDefault(p => p.Id == message.Id);
                if (mail != null)
                {
                    UserDataManager.MainView.ShowMailView(mail);
                }
            }
            else if (message.Character != null)
            {
                // Any non-mail notification that has a sender opens that character's talk view.
                // One with neither an action, a mail type nor a character just closes.
                UserDataManager.MainView.ShowTalkView(message.Character.Id);
            }
        }

        /// <summary>
        /// 表示している通知を閉じます。
        /// </summary>
        public void Cancel()
        {
            var message = this.CurrentMessage;
            if (message != null)
            {
                this.Close(message);
            }
        }

        private void Close(NotifySystemMessage message)
        {
            // Must be read before removal, since CurrentMessage changes once the entry is gone.
            var isCurrent = message == this.CurrentMessage;
            // Nothing is raised if the entry was already gone (for example, a timer firing after a
            // manual close). Nothing is raised either if the entry was hidden below the shown one,
            // because removing it does not change the view.
            if (!this._messages.Remove(message) || !isCurrent)
            {
                return;
            }
            if (this.CurrentMessage != null)
            {
                // The earlier notification is announced again through Added so the view shows it
                // once more.
                this.OnAdded(this.CurrentMessage);
            }
            else if (this.Removed != null)
            {
                this.Removed(this, EventArgs.Empty);
            }
        }

        private void OnAdded(NotifySystemMessage message)
        {
            if (this.Added != null)
            {
                this.Added(this, new EventArgs<NotifySystemMessage>(message));
            }
        }
    }
}

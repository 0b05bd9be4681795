/*
 * Keeps a stack of system messages and shows the last one. Each ShowMessage call adds a new entry
 * under a fresh GUID and returns that ID, which the caller later passes to CloseMessage. Closing
 * the shown entry re-raises Added for the previous one, or raises Removed when the list empties.
 * Cancel runs the shown message's action and then closes it. Auto-close timers call back on the
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// システムメッセージビューのビューモデルです。
    /// 最後に出したメッセージを表示し、それが閉じられると残っている前のメッセージを表示します。
    /// </summary>
    public class SystemMessageViewModel
    {
        /// <summary>
        /// Entries are kept in arrival order, and the last one is the one displayed.
        /// </summary>
        private readonly List<SystemMessage> _messages = new List<SystemMessage>();

        /// <summary>
        /// メッセージを表示したときに発生します。
        /// </summary>
        public event EventHandler<EventArgs<SystemMessage>> Added;

        /// <summary>
        /// 表示するメッセージがなくなったときに発生します。
        /// </summary>
        public event EventHandler Removed;

        /// <summary>
        /// 表示しているメッセージを取得します。
        /// </summary>
        public SystemMessage CurrentMessage
        {
            get { return this._messages.LastOrDefault(); }
        }

        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="closeMilliseconds">自動で閉じるまでのミリ秒、0なら CloseMessage まで閉じない</param>
        /// <param name="action">キャンセルしたときの処理、nullならキャンセルできない</param>
        /// <returns>CloseMessage に渡すメッセージID</returns>
        public string ShowMessage(string text, int closeMilliseconds, Action action = null)
        {
            var message = new SystemMessage
            {
                Id = Guid.NewGuid().ToString(),
                Text = text,
                Action = action,
            };
            this._messages.Add(message);
            this.OnAdded(message);

            if (closeMilliseconds > 0)
            {
                // The timer closes by ID. If the caller has already closed that message,
                // CloseMessage finds nothing and returns.
                UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(closeMilliseconds))
                    .ContinueWithOnDispatcher(p => this.CloseMessage(message.Id));
            }
            return message.Id;
        }

        /// <summary>
        /// メッセージを閉じます。
        /// </summary>
        /// <param name="id">ShowMessage の返したメッセージID</param>
        public void CloseMessage(string id)
        {
            // An unknown or already closed ID is ignored.
            var message = this._messages.FirstOrDefault(p => p.Id == id);
            if (message == null)
            {
                return;
            }
            // Must be read before removal, because CurrentMessage changes afterwards.
            var isCurrent = message == this.CurrentMessage;
            this._messages.Remove(message);
            // Removing a message hidden below the shown one does not change the view, so no event
            // is raised.
            if (!isCurrent)
            {
                return;
            }
            if (this.CurrentMessage != null)
            {
                // The previous message resurfaces through Added so the view shows it again.
                this.OnAdded(this.CurrentMessage);
            }
            else
            {
                this.OnRemoved();
            }
        }

        /// <summary>
        /// 表示しているメッセージをキャンセルし、キャンセル時の処理を実行します。
        /// </summary>
        public void Cancel()
        {
            var message = this.CurrentMessage;
            if (message == null)
            {
                return;
            }
            // With no action, the message is still closed.
            if (message.Action != null)
            {
                // The action runs while the message is still the current one, before it is closed.
                message.Action();
            }
            this.CloseMessage(message.Id);
        }

        private void OnAdded(SystemMessage message)
        {
            if (this.Added != null)
            {
                this.Added(this, new EventArgs<SystemMessage>(message));
            }
        }

        private void OnRemoved()
        {
            if (this.Removed != null)
            {
                this.Removed(this, EventArgs.Empty);
            }
        }
    }
}

/*
 * Keeps per-partner talk logs in observable collections, ordered so that the partner with the
 * latest message comes first. Each TalkLog holds one partner's messages oldest first. TalkHistory
 * adds logs, marks them read and removes whole partner histories.
 */
using System.Collections.ObjectModel;
using System.Linq;
using QuestNotesCommon.Model.Log;

namespace QuestNotesCommon.Manager
{
    /// <summary>
    /// 個別チャット(トーク)の履歴を相手のキャラクターごとに保持するクラスです。
    /// </summary>
    public class TalkHistory
    {
        /// <summary>
        /// 相手ごとの履歴を取得します。新しく話した相手が先頭です。
        /// </summary>
        public ObservableCollection<TalkLog> Logs { get; private set; }

        public TalkHistory()
        {
            this.Logs = new ObservableCollection<TalkLog>();
        }

        /// <summary>
        /// 相手との履歴にログを加えます。
        /// </summary>
        /// <param name="characterId">相手のキャラクターID</param>
        /// <param name="log">ログ</param>
        public void Add(string characterId, MessageLog log)
        {
            // A partner's history is moved, not duplicated. With partners B, A, C, adding to C
            // removes it and reinserts it at index 0, giving C, B, A. Removing before inserting
            // fires two collection notifications.
            var talkLog = this.Logs.FirstOrDefault(p => p.CharacterId == characterId);
            if (talkLog == null)
            {
                talkLog = new TalkLog(characterId);
            }
            else
            {
                this.Logs.Remove(talkLog);
            }
            talkLog.Logs.Add(log);
            this.Logs.Insert(0, talkLog);
        }

        /// <summary>
        /// 相手との履歴を削除します。
        /// </summary>
        /// <param name="talkLog">相手との履歴</param>
        public void Remove(TalkLog talkLog)
        {
            // Removes by reference. A TalkLog that is not in the list is ignored.
            this.Logs.Remove(talkLog);
        }

        /// <summary>
        /// 相手とのログをすべて既読にします。
        /// </summary>
        /// <param name="characterId">相手のキャラクターID</param>
        public void Read(string characterId)
        {
            var talkLog = this.Logs.FirstOrDefault(p => p.CharacterId == characterId);
            if (talkLog == null)
            {
                return;
            }
            // Sets IsRead on every log of the matched partner, including logs already read. An
            // unknown id does nothing.
            foreach (var log in talkLog.Logs)
            {
                log.IsRead = true;
            }
        }

        /// <summary>
        /// すべての履歴を削除します。
        /// </summary>
        public void Clear()
        {
            this.Logs.Clear();
        }
    }

    /// <summary>
    /// 一人の相手とのトークの履歴です。
    /// </summary>
    public class TalkLog
    {
        public TalkLog(string characterId)
        {
            this.CharacterId = characterId;
            this.Logs = new ObservableCollection<MessageLog>();
        }

        /// <summary>
        /// 相手のキャラクターIDを取得します。
        /// </summary>
        public string CharacterId { get; private set; }

        /// <summary>
        /// 相手とのログを取得します。古いものが先頭です。
        /// </summary>
        public ObservableCollection<MessageLog> Logs { get; private set; }
    }
}

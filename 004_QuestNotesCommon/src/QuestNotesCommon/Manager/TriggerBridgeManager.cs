/*
 * Links a trigger message sent to one character with a pending Task<bool> that finishes when a
 * reply comes back. Invoke records a bridge with a new GUID id and sends a Personal TriggerMessage
 * carrying that id. It then returns the bridge's task. Later, SetResult finds the bridge by that
 * id, completes its task with the reply's result and drops it. Remove completes the pending tasks
 * of one character with false, and Clear does the same for every character. In both cases the
 * bridges are discarded so no caller waits forever. The bridge list is only touched under one
 * shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Message;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Manager
{
    public class TriggerBridgeManager
    {
        /// <summary>
        /// トリガーを橋渡しするためのクラス
        /// </summary>
        public class TrigerBridge
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public TrigerBridge()
            {
                // The GUID string becomes the message Id, which is the only key SetResult uses to
                // match a reply to this bridge.
                Id = Guid.NewGuid().ToString();
                TaskCompletionSource = new TaskCompletionSource<bool>();
            }

            /// <summary>
            /// ID
            /// </summary>
            public string Id { get; set; }

            /// <summary>
            /// キャラクターID
            /// </summary>
            public string CharacterId { get; set; }

            /// <summary>
            /// 完了用のプロパティ
            /// </summary>
            public TaskCompletionSource<bool> TaskCompletionSource { get; set; }
        }

        /// <summary>
        /// オブジェクトロック
        /// </summary>
        private object _locker;

        /// <summary>
        /// TrigerBridgeのリスト
        /// </summary>
        private List<TrigerBridge> _bridges;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TriggerBridgeManager()
        {
            _locker = new object();
            _bridges = new List<TrigerBridge>();
        }

        /// <summary>
        /// TriggerBridgeManagerにﾒｯｾｰｼﾞの作成・送信処理を依頼
        /// </summary>
        /// <param name="characterId"></param>
        /// <param name="trigger"></param>
        public Task<bool> Invoke(string characterId, TriggerBase trigger)
        {
            lock (_locker)
            {
                //-------------------------------------------
                // 専用クラスインスタンス生成してセットして
                // 渡されたトリガーとキャラクターでメッセージ生成して送信
                //-------------------------------------------
                TrigerBridge bridge = new TrigerBridge();
                bridge.CharacterId = characterId;
                // The bridge is registered before sending, and the lock is held through
                // SendMessage. A SetResult for this id from another thread therefore waits until
                // the bridge is in the list and cannot miss it.
                _bridges.Add(bridge);
                SendMessage(characterId, trigger, bridge);
                return bridge.TaskCompletionSource.Task;
            }
        }

        /// <summary>
        /// 現在のキャラクターが削除された場合の処理
        /// </summary>
        /// <param name="characterId"></param>
        public void Remove(string characterId)
        {
            lock (_locker)
            {
                // Copies the matches to a list first, because the loop removes them from _bridges.
                var items = _bridges.Where(p => p.CharacterId == characterId).ToList();
                foreach (var item in items)
                {
                    // Completing with false tells callers the trigger never ran. TrySetResult does
                    // not throw if the task has already finished.
                    item.TaskCompletionSource.TrySetResult(false);
                    _bridges.Remove(item);
                }
            }
        }

        /// <summary>
        /// ﾒｯｾｰｼﾞの作成・送信
        /// </summary>
        /// <param name="characterId"></param>
        /// <param name="trigger"></param>
        /// <param name="bridge"></param>
        private void SendMessage(string characterId, TriggerBase trigger, TrigerBridge bridge)
        {
            TriggerMessage message = new TriggerMessage();
            // The trigger travels in serialized form. Id ties the eventual reply back to this
            // bridge, and Target plus Personal aim the message at the one character.
            message.SerializedTrigger = SerializeUtility.Serialize(trigger);
            message.Id = bridge.Id;
            message.Target = characterId;
            message.BroadcastType = BroadcastType.Personal;
            UserDataManager.QuestNotesClient.SendReplyMessage(message);
        }

        public void SetResult(string bridgeId, bool result)
        {
            lock (_locker)
            {
                var bridge = _bridges.Where(p => p.Id == bridgeId).FirstOrDefault();
                // An unknown id is ignored, for example a reply that arrives after Remove or Clear
                // has already dropped its bridge.
                if (bridge == null)
                {
                    return;
                }
                bridge.TaskCompletionSource.TrySetResult(result);
                // Each bridge is completed at most once and then removed, so a second reply with
                // the same id does nothing.
                _bridges.Remove(bridge);
            }
        }

        public void Clear()
        {
            lock (_locker)
            {
                foreach (var item in _bridges)
                {
                    // Every pending caller is completed with false before the list is emptied.
                    item.TaskCompletionSource.TrySetResult(false);
                }
                _bridges.Clear();
            }
        }
    }
}

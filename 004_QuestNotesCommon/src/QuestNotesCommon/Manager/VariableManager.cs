/*
 * Resolves a variable id to the container that holds it and reads, writes, deletes and saves
 * values through that container. GetContainers probes the scopes in a fixed order: Local from the
 * event invoker, Character and Global from the current character scenario, and Party and Board
 * from the logged-in character. The first container that reports the id wins. An id no container
 * declares is treated as a local variable, both when reporting its type and when setting it. Save
 * sends the container's current value to the server in a VariableMessage and completes its task
 * when the reply callback runs. For shared containers it first stamps a locker on the variable,
 * and on reply it calls ReflectOriginal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Manager
{
    /// <summary>
    /// ローカル、キャラクター、パーティー、ボード、グローバルの各変数を、変数IDから読み書きします。
    /// 変数IDはスコープをまたいで一意です。
    /// </summary>
    public class VariableManager : IVariableManager
    {
        public VariableManager()
        {
            VariableMonitor = new VariableMonitor();
        }

        /// <summary>
        /// 他のクライアントによる変数の保存を待ち合わせるモニターを取得します。
        /// </summary>
        public VariableMonitor VariableMonitor { get; private set; }

        #region コンテナ

        /// <summary>
        /// 変数を探すコンテナを、ローカル、キャラクター、パーティー、ボード、グローバルの順に取得します。
        /// </summary>
        private IEnumerable<IVariableContainer> GetContainers(EventInvoker invoker)
        {
            // This array fixes the lookup precedence, so an id is searched in local, character,
            // party, board and then global containers.
            foreach (var type in new[] { VariableType.Local, VariableType.Character, VariableType.Party, VariableType.Board, VariableType.Global })
            {
                // A scope whose owner is missing (no invoker, no current character scenario, no
                // character or party) yields null and is skipped, so the sequence can be shorter
                // than five.
                var container = GetContainer(type, invoker);
                if (container != null)
                {
                    yield return container;
                }
            }
        }

        /// <summary>
        /// 種別の変数を保持するコンテナを取得します。存在しない場合はnullを返します。
        /// </summary>
        private IVariableContainer GetContainer(VariableType type, EventInvoker invoker)
        {
            if (type == VariableType.Local)
            {
                // Local variables exist only on an invoker, so a null invoker makes every local
                // lookup fail; GetSharedContainer relies on this to search only the non-local
                // scopes.
                return invoker != null ? invoker.VariableContainer : null;
            }

            // Fetched once because both the Character and the Global scopes hang off the current
            // character scenario; Global is the scenario's own container.
            var characterScenario = DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario();
            if (type == VariableType.Character)
            {
                return characterScenario != null ? characterScenario.VariableContainer : null;
            }
            if (type == VariableType.Global)
            {
                return characterScenario != null && characterScenario.Scenario != null ? characterScenario.Scenario.VariableContainer : null;
            }

            // Party and Board are both reached through the logged-in character, so without one
            // neither scope exists.
            var character = UserDataManager.Character;
            if (character == null)
            {
                return null;
            }
            if (type == VariableType.Party)
            {
                return character.Party != null ? character.Party.VariableContainer : null;
            }
            if (type == VariableType.Board)
            {
                return character.Board != null ? character.Board.VariableContainer : null;
            }
            // Any VariableType value not handled above has no container.
            return null;
        }

        /// <summary>
        /// 変数を保持しているコンテナを取得します。存在しない場合はnullを返します。
        /// </summary>
        private IVariableContainer GetContainer(string id, EventInvoker invoker)
        {
            // A null or empty id returns before any scope is resolved.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // GetContainers is a lazy iterator, so enumeration stops at the first container that
            // has the id and later scopes are never resolved.
            return GetContainers(invoker).FirstOrDefault(p => p.HasVariable(id));
        }

        /// <summary>
        /// 変数を設定するコンテナを取得します。
        /// 宣言されていない変数はイベントのローカル変数として扱います。
        /// </summary>
        private IVariableContainer GetContainerForSet(string id, EventInvoker invoker)
        {
            // Falls back to the invoker's local container so that assigning an undeclared id
            // creates a local variable; with a null invoker this also yields null and the caller
            // does nothing.
            return GetContainer(id, invoker) ?? GetContainer(VariableType.Local, invoker);
        }

        private ISharedVariableContainer GetSharedContainer(string id)
        {
            // Returns null both when the id is not found and when the holding container is not an
            // ISharedVariableContainer.
            return GetContainer(id, null) as ISharedVariableContainer;
        }

        #endregion

        #region IVariableManager

        /// <summary>
        /// 変数の種別を取得します。見つからない変数はローカル変数として扱います。
        /// </summary>
        public VariableType GetVariableType(string id, EventInvoker invoker = null)
        {
            var container = GetContainer(id, invoker);
            if (container == null)
            {
                // Reporting unknown ids as Local makes Save skip them rather than send them.
                return VariableType.Local;
            }
            return container.VariableType;
        }

        /// <summary>
        /// 変数の値をサーバに保存します。ローカル変数は保存しません。
        /// 共有変数は新しいロッカーを付けて送り、他のクライアントに反映させます。
        /// </summary>
        /// <param name="id">変数ID</param>
        /// <param name="invoker">変数のスコープを持つイベント実行者</param>
        /// <param name="type">変数の種別。nullの場合は変数を保持しているコンテナの種別です。</param>
        /// <param name="isRequrieContext">他のクライアントに保存の完了を待ち合わせさせる場合はtrue</param>
        public Task<bool> Save(string id, EventInvoker invoker, VariableType? type = null, bool isRequrieContext = false)
        {
            // An explicit type skips the id lookup, so the value is then read from that scope's
            // container even if the id lives elsewhere.
            var variableType = type ?? GetVariableType(id, invoker);
            if (variableType == VariableType.Local)
            {
                // Local values stay in memory only and count as saved immediately.
                return TaskUtility.True;
            }

            // The container is chosen by scope, not by id; if that scope's owner is missing the
            // save fails with false.
            var container = GetContainer(variableType, invoker);
            if (container == null)
            {
                return TaskUtility.False;
            }

            var message = new VariableMessage();
            message.OperationType = VariableOperationType.Set;
            message.VariableType = variableType;
            message.VariableId = id;
            // The value sent is whatever is in memory now, so Set must run before Save, as
            // SetAndSave does.
            message.Value = container.Get(id);

            var shared = container as ISharedVariableContainer;
            if (shared != null)
            {
                // The locker is the current local time serialized as JSON; it is stored on the
                // container before sending so that ValidateLocker already sees the new locker when
                // messages for this variable arrive.
                message.Locker = SerializeUtility.SerializeJson(DateTime.Now);
                shared.SetLocker(id, message.Locker);
            }
            if (isRequrieContext)
            {
                // A fresh GUID per call gives the save its own context id; otherwise ContextId is
                // left unset.
                message.ContextId = Guid.NewGuid().ToString();
            }

            // The returned task completes only inside the reply callback and is only ever set to
            // true there; it stays pending until the server replies.
            var taskSource = new TaskCompletionSource<bool>();
            UserDataManager.QuestNotesClient.SendReplyMessage(message, () =>
            {
                if (shared != null)
                {
                    // ReflectOriginal runs only after the server has acknowledged the save.
                    shared.ReflectOriginal(id);
                }
                taskSource.TrySetResult(true);
            });
            return taskSource.Task;
        }

        /// <summary>
        /// Deletes only from the container that declares the id; unknown ids are ignored and no
        /// local fallback is used.
        /// </summary>
        public void Delete(string id, EventInvoker invoker = null)
        {
            var container = GetContainer(id, invoker);
            if (container != null)
            {
                container.Delete(id);
            }
        }

        /// <summary>
        /// Lockers apply only to shared containers; for any other container, or an unknown id,
        /// nothing happens.
        /// </summary>
        public void SetLocker(string id, string locker)
        {
            var shared = GetSharedContainer(id);
            if (shared != null)
            {
                shared.SetLocker(id, locker);
            }
        }

        /// <summary>
        /// Returns null both for an unknown id and when the holding scope is not available.
        /// </summary>
        public string Get(string id, EventInvoker invoker = null)
        {
            var container = GetContainer(id, invoker);
            return container != null ? container.Get(id) : null;
        }

        /// <summary>
        /// Uses the local fallback, so an undeclared id becomes a new local variable of the
        /// invoker.
        /// </summary>
        public void Set(string id, string newValue, EventInvoker invoker)
        {
            var container = GetContainerForSet(id, invoker);
            if (container != null)
            {
                container.Set(id, newValue);
            }
        }

        /// <summary>
        /// Unlike Set, there is no local fallback here, so change notification for an undeclared id
        /// is dropped.
        /// </summary>
        public void OnChange(string id, EventInvoker invoker)
        {
            var container = GetContainer(id, invoker);
            if (container != null)
            {
                container.OnChange(id);
            }
        }

        /// <summary>
        /// Save is called without a type and resolves the id again, so an id that Set just created
        /// as a local is reported Local and is not sent.
        /// </summary>
        public Task<bool> SetAndSave(string id, string newValue, EventInvoker invoker)
        {
            Set(id, newValue, invoker);
            return Save(id, invoker);
        }

        /// <summary>
        /// 他のクライアントから受け取ったロッカーで変数を更新してよいかを判定します。
        /// 共有変数でない場合は常にtrueです。
        /// </summary>
        public bool ValidateLocker(string id, string locker)
        {
            // True when the id is unknown or its container is not shared, so only shared variables
            // can reject an incoming locker.
            var shared = GetSharedContainer(id);
            return shared == null || shared.ValidateLocker(id, locker);
        }

        public bool HasCollection(string id, EventInvoker invoker = null)
        {
            var container = GetContainer(id, invoker);
            return container != null && container.HasCollection(id);
        }

        public IList<string> GetCollection(string id, EventInvoker invoker = null)
        {
            var container = GetContainer(id, invoker);
            return container != null ? container.GetCollection(id) : null;
        }

        /// <summary>
        /// Uses the plain lookup, so writing an element of an undeclared collection is ignored,
        /// whereas SetCollection below creates a local one.
        /// </summary>
        public void SetAt(string id, int index, object newValue, EventInvoker invoker = null)
        {
            var container = GetContainer(id, invoker);
            if (container != null)
            {
                container.SetAt(id, index, newValue);
            }
        }

        public void SetCollection(string id, IList<string> newValue, EventInvoker invoker = null)
        {
            var container = GetContainerForSet(id, invoker);
            if (container != null)
            {
                container.SetCollection(id, newValue);
            }
        }

        #endregion
    }
}

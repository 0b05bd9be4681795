/*
 * Tracks characters whose data is still loading so that other code can wait for them. Waiters
 * (CreateEmptyTask) and the actual load (CreateTask) share one MonitorTask per character ID, so
 * they meet on the same task whichever call comes first. When a load finishes, its ID moves from
 * _tasks to _loadedIds, so a wait registered after that returns at once. All list access is
 * guarded by _locker.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// ボードに参加するキャラクターの読み込みを監視します。
    /// 読み込み中のキャラクターがいる間はステータスが揃っていないので、ラウンドやイベントの処理は<see cref="WhenAll"/>で待ち合わせます。
    /// </summary>
    public class CharacterLoadMonitor
    {
        /// <summary>
        /// Pairs a character ID with the completion source that both waiters and the load observe.
        /// Its result is true when the load was recorded and false when the monitor was cleared in
        /// the meantime.
        /// </summary>
        private class MonitorTask
        {
            public string CharacterId { get; }

            public TaskCompletionSource<bool> TaskSource { get; }

            public MonitorTask(string characterId)
            {
                CharacterId = characterId;
                TaskSource = new TaskCompletionSource<bool>();
            }

            public Task<bool> AsTask()
            {
                return TaskSource.Task;
            }
        }

        /// <summary>
        /// 読み込み中のキャラクター
        /// </summary>
        private List<MonitorTask> _tasks;

        /// <summary>
        /// 読み込みが完了したキャラクターのID（待ち合わせの登録より読み込みが先に終わった場合に待たせないため）
        /// </summary>
        private List<string> _loadedIds;

        private object _locker;

        public CharacterLoadMonitor()
        {
            _locker = new object();
            _tasks = new List<MonitorTask>();
            _loadedIds = new List<string>();
        }

        /// <summary>
        /// 監視中の読み込みを全て破棄します。
        /// </summary>
        public void Clear()
        {
            lock (_locker)
            {
                _tasks.Clear();
                _loadedIds.Clear();
            }
        }

        /// <summary>
        /// 現在読み込み中のキャラクターの読み込みが全て完了するのを待つタスクを返します。
        /// </summary>
        public Task WhenAll()
        {
            lock (_locker)
            {
                if (_tasks.Count == 0)
                {
                    return TaskUtility.True;
                }
                // The task list is copied inside the lock, so characters registered after this
                // call are not waited for.
                return UserDataManager.AsyncContext.WhenAll(_tasks.Select(p => p.AsTask()).ToList());
            }
        }

        /// <summary>
        /// これから読み込まれるキャラクターを登録し、その読み込みの完了を待つタスクを返します。
        /// 読み込みそのものは<see cref="CreateTask"/>で登録されたタスクが行います。
        /// </summary>
        /// <param name="characterId">キャラクターID</param>
        public Task CreateEmptyTask(string characterId)
        {
            lock (_locker)
            {
                // A load that finished before anyone asked needs no wait.
                if (_loadedIds.Contains(characterId))
                {
                    return TaskUtility.True;
                }

                return GetOrAdd(characterId).AsTask();
            }
        }

        /// <summary>
        /// キャラクターの読み込みを行うタスクを登録します。
        /// 登録済みの待ち合わせ（<see cref="CreateEmptyTask"/>）は、このタスクの完了で完了します。
        /// </summary>
        /// <param name="characterId">キャラクターID</param>
        /// <param name="loadTask">読み込みを行うタスク</param>
        /// <returns>読み込みの完了</returns>
        public Task<bool> CreateTask(string characterId, Task loadTask)
        {
            lock (_locker)
            {
                // Dropping the loaded mark means a reload of the same character is waited for
                // again instead of returning at once.
                _loadedIds.Remove(characterId);
                var mTask = GetOrAdd(characterId);
                // OnLoaded is chained to the load, so the shared task completes only after
                // loadTask finishes.
                loadTask.ContinueWithHandled(p => OnLoaded(mTask));
                return mTask.AsTask();
            }
        }

        /// <summary>
        /// ボードに参加しているキャラクターを読み込みます。
        /// </summary>
        /// <param name="board">キャラクターが参加しているボード</param>
        /// <param name="characterId">キャラクターID</param>
        /// <returns>読み込んだキャラクター。読み込みの間にボードを移動していた場合はnull</returns>
        public Task<Character> Load(Entity.Board board, string characterId)
        {
            return UserDataManager.QuestNotesClient.GetCharacterTaskAsync(characterId).ContinueWithHandled(p =>
            {
                // The result is discarded when the fetch faulted, when there is no current
                // character, or when that character is no longer on the board the load started
                // for.
                if (p.IsFaulted || UserDataManager.Character == null || UserDataManager.Character.Board != board)
                {
                    return null;
                }
                return p.Result;
            });
        }

        /// <summary>
        /// Callers must hold _locker. This is the only place entries are added, so at most one
        /// entry exists per ID.
        /// </summary>
        private MonitorTask GetOrAdd(string characterId)
        {
            var mTask = _tasks.Where(p => p.CharacterId == characterId).FirstOrDefault();
            if (mTask == null)
            {
                mTask = new MonitorTask(characterId);
                _tasks.Add(mTask);
            }
            return mTask;
        }

        private void OnLoaded(MonitorTask mTask)
        {
            lock (_locker)
            {
                // Remove fails when Clear ran during the load. In that case the waiters receive
                // false.
                if (!_tasks.Remove(mTask))
                {
                    // クリアされた後に完了した読み込みは記録しない
                    mTask.TaskSource.TrySetResult(false);
                    return;
                }
                _loadedIds.Add(mTask.CharacterId);
            }
            // The result is set after leaving the lock, so continuations that run synchronously do
            // not run while the lock is held.
            mTask.TaskSource.TrySetResult(true);
        }
    }
}

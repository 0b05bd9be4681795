/*
 * Matches notices that a variable was saved with code waiting for that save, in either order. A
 * wait registered first stays in _tasks until OnValueSet completes it. A notice that arrives first
 * is kept in _queues and consumed by the next CreateTask for that ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 他のクライアントによる変数の保存を待ち合わせます。
    /// </summary>
    public class VariableMonitor
    {
        private class MonitorTask
        {
            public string VariableId { get; }

            public TaskCompletionSource<bool> TaskSource { get; }

            public MonitorTask(string variableId)
            {
                VariableId = variableId;
                TaskSource = new TaskCompletionSource<bool>();
            }
        }

        /// <summary>
        /// 待ち合わせより先に保存が通知された変数ID
        /// </summary>
        private List<string> _queues;

        /// <summary>
        /// Waits not yet satisfied. Each one removes itself once its task completes.
        /// </summary>
        private List<MonitorTask> _tasks;

        private object _locker;

        public VariableMonitor()
        {
            _locker = new object();
            _tasks = new List<MonitorTask>();
            _queues = new List<string>();
        }

        /// <summary>
        /// 待ち合わせをすべて破棄します。
        /// </summary>
        public void Clear()
        {
            lock (_locker)
            {
                // The loop runs over a copy because completing a task may run the removal
                // continuation on this thread, and that continuation re-enters the lock and edits
                // _tasks. Cleared waiters finish with false.
                foreach (var t in _tasks.ToList())
                {
                    t.TaskSource.TrySetResult(false);
                }
                _tasks.Clear();
                _queues.Clear();
            }
        }

        /// <summary>
        /// 指定した変数の保存が通知されるまで待つタスクを作成します。
        /// すでに通知されている場合は完了したタスクを返します。
        /// </summary>
        /// <param name="variableId">変数ID</param>
        public Task<bool> CreateTask(string variableId)
        {
            lock (_locker)
            {
                var mTask = new MonitorTask(variableId);
                // A stored notice is used up by exactly one wait, since Remove drops one
                // occurrence. For example, two queued saves of x satisfy two later waits.
                if (_queues.Contains(variableId))
                {
                    mTask.TaskSource.SetResult(true);
                    _queues.Remove(variableId);
                    return mTask.TaskSource.Task;
                }
                _tasks.Add(mTask);
                var task = mTask.TaskSource.Task;
                task.ContinueWithHandled((p) =>
                {
                    lock (_locker)
                    {
                        _tasks.Remove(mTask);
                    }
                });
                return task;
            }
        }

        /// <summary>
        /// 変数の保存を通知します。待っているタスクがなければ通知を保持します。
        /// </summary>
        /// <param name="variableId">変数ID</param>
        public void OnValueSet(string variableId)
        {
            lock (_locker)
            {
                // Only the first uncompleted waiter is released. With two waits on the same ID,
                // one save completes one of them and the other keeps waiting.
                var t = _tasks
                    .Where(p => p.VariableId == variableId && !p.TaskSource.Task.IsCompleted)
                    .FirstOrDefault();

                if (t != null)
                {
                    t.TaskSource.SetResult(true);
                }
                else
                {
                    // Repeated saves with no waiter pile up as separate entries.
                    _queues.Add(variableId);
                }
            }
        }
    }
}

/*
 * Chains result displays so that each added task's caller waits for the entry before it. Every Add
 * enqueues a completion source and returns the previous entry's task. When any added task
 * finishes, its continuation dequeues the head and completes it with that task's result, which
 * releases the next waiter. WhenAll's task completes with true once the queue drains, and Clear
 * discards the queue and completes it with false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action
{
    public class ResultShowingQueue
    {
        /// <summary>
        /// Pending completion sources, oldest first; Clear swaps in a fresh queue.
        /// </summary>
        Queue<TaskCompletionSource<bool>> _queue;
        TaskCompletionSource<bool> _allTask;

        public ResultShowingQueue()
        {
            _queue = new Queue<TaskCompletionSource<bool>>();
            // Starts completed with true so that WhenAll on an empty queue does not block.
            _allTask = new TaskCompletionSource<bool>();
            _allTask.SetResult(true);
        }
        public Task<bool> WhenAll()
        {
            lock (this)
            {
                return _allTask.Task;
            }
        }

        public Task<bool> Add(Task<bool> task)
        {
            lock (this)
            {
                var r = new TaskCompletionSource<bool>();
                var q = _queue;
                task.ContinueWithOnDispatcher(p =>
                {
                    lock (this)
                    {
                        // The captured q means continuations of tasks added before a Clear see a
                        // different queue and do nothing.
                        if (q == _queue && _queue.Any())
                        {
                            _queue.Dequeue().SetResult(p.Result);
                            if (!_queue.Any())
                            {
                                _allTask.SetResult(true);
                            }
                        }
                    }
                });
                // For example, the first Add on an empty queue returns TaskUtility.True and arms a
                // new pending _allTask. A second Add made before the first task finishes gets the
                // first entry's task, which is released when the first task completes.
                if (_queue.Count == 0)
                {
                    _allTask = new TaskCompletionSource<bool>();
                    _queue.Enqueue(r);
                    return TaskUtility.True;

                }
                else
                {
                    var done = _queue.Last().Task;
                    _queue.Enqueue(r);
                    return done;
                }
            }
        }

        public void Clear()
        {
            lock (this)
            {
                _queue = new Queue<TaskCompletionSource<bool>>();
                // Waiters already holding the old WhenAll task receive false; later callers get an
                // already-completed false task.
                _allTask.TrySetResult(false);
                _allTask = new TaskCompletionSource<bool>();
                _allTask.SetResult(false);
            }
        }
    }
}

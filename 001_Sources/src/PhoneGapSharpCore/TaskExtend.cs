/*
 * Runs callbacks one after another once a given task has finished, with one queue of pending
 * callbacks per antecedent task. TaskExtend's extensions wrap an Action into a Func<Task> and hand
 * it to SerialTaskContainer. SerialTaskContainer keeps the queues in a static dictionary behind
 * one lock. The first callback registered for a task creates its queue and attaches the
 * continuation that starts draining; later ones only join that queue. OnNext runs one callback,
 * waits for its task, then runs the next, and drops the entry when the queue is empty. The If
 * variants drain only when the Task<bool> yields true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PhoneGapSharpCore
{
    internal class SerialTaskContainer
    {
        /// <summary>
        /// Keyed by the antecedent task's reference. An entry lives from the first registration
        /// until OnNext finds its queue empty, so while it exists a chain is waiting or draining
        /// and new callbacks join it.
        /// </summary>
        static Dictionary<Task, Queue<Func<Task>>> _serialTaskDictionary = new Dictionary<Task, Queue<Func<Task>>>();
        /// <summary>
        /// Guards every access to the dictionary and its queues. The callbacks themselves run
        /// outside the lock, so a slow callback does not hold up registrations from other threads.
        /// </summary>
        static object _dictionaryLocker = new object();
        /// <summary>
        /// Dequeues one callback for task, runs it and chains itself onto the callback's task. The
        /// emptiness check and the removal share one lock, so a registration racing with the end of
        /// the chain either lands in the queue before the check or finds no entry and starts a new
        /// chain.
        /// </summary>
        static void OnNext(Task task)
        {
            Func<Task> onNext;

            lock (_dictionaryLocker)
            {

                // The queue is never empty here: the entry is created holding one callback, and
                // the entry is removed whenever its queue is found empty.
                onNext = _serialTaskDictionary[task].Dequeue();
            }

            try
            {
                var separateTask = onNext();

                // ContinueWith without options fires on success, fault or cancellation alike, so a
                // failing callback task does not stop the ones queued after it.
                separateTask.ContinueWith(p =>
                {
                    lock (_dictionaryLocker)
                    {
                        if (_serialTaskDictionary[task].Any() == false)
                        {
                            _serialTaskDictionary.Remove(task);
                            return;
                        }
                    }
                    OnNext(task);
                });
            }
            catch (Exception)
            {
                // A callback that throws before returning a task ends up here, and the chain goes
                // on exactly as after a finished task.
                lock (_dictionaryLocker)
                {
                    if (_serialTaskDictionary[task].Any() == false)
                    {
                        _serialTaskDictionary.Remove(task);
                        return;
                    }
                }
                OnNext(task);
            }
        }

        internal static void AddTaskQueue(Task task, Func<Task> action)
        {
            lock (_dictionaryLocker)
            {

                // Only the first registration for a task attaches a continuation. Later ones rely
                // on the running chain to dequeue them.
                if (_serialTaskDictionary.ContainsKey(task))
                {
                    _serialTaskDictionary[task].Enqueue(action);
                }
                else
                {
                    var queue = new Queue<Func<Task>>();
                    queue.Enqueue(action);
                    _serialTaskDictionary.Add(task, queue);
                    // If task has already completed, the continuation is scheduled at once, and
                    // draining starts once another thread can take the lock.
                    task.ContinueWith(p => OnNext(task));
                }
            }
        }

        internal static void AddTaskQueueIf(Task<bool> task, Func<Task> action)
        {
            lock (_dictionaryLocker)
            {

                if (_serialTaskDictionary.ContainsKey(task))
                {
                    _serialTaskDictionary[task].Enqueue(action);
                }
                else
                {
                    var queue = new Queue<Func<Task>>();
                    queue.Enqueue(action);
                    _serialTaskDictionary.Add(task, queue);
                    task.ContinueWith(p =>
                    {
                        // On false, every callback queued so far is dropped with the entry, and a
                        // later registration on the same task starts over and tests the result
                        // again.
                        if (p.Result)
                        {
                            OnNext(task);
                        }
                        else
                        {
                            lock (_dictionaryLocker)
                            {
                                _serialTaskDictionary.Remove(task);
                            }
                        }
                    });
                }
            }
        }

    }

    /// <summary>
    /// 直列実行
    /// </summary>
    public static class TaskExtend
    {
        /// <summary>
        /// 直列実行
        /// </summary>
        public static void SerialContinueWith(this Task task, Action action)
        {
            // Adapts the Action to the Func<Task> form. The TaskCompletionSource is settled before
            // it is returned, so the chain sees a finished task, faulted with the exception if the
            // action threw.
            Func<Task> func = () =>
            {
                var t = new TaskCompletionSource<bool>();
                try
                {
                    action();
                    t.SetResult(true);
                }
                catch (Exception ex)
                {
                    t.SetException(ex);
                }
                return t.Task;
            };
            SerialContinueWith(task, func);
        }

        /// <summary>
        /// 直列実行
        /// </summary>
        public static void SerialContinueWith(this Task task, Func<Task> func)
        {
            SerialTaskContainer.AddTaskQueue(task, func);
        }

        /// <summary>
        /// 直列実行(if条件付き)
        /// </summary>
        public static void SerialContinueWithIf(this Task<bool> task, Action action)
        {
            // Same adaptation as in SerialContinueWith: the task returned is already completed, or
            // faulted if the action threw.
            Func<Task> func = () =>
            {
                var t = new TaskCompletionSource<bool>();
                try
                {
                    action();
                    t.SetResult(true);
                }
                catch (Exception ex)
                {
                    t.SetException(ex);
                }
                return t.Task;
            };
            SerialContinueWithIf(task, func);
        }

        /// <summary>
        /// 直列実行(if条件付き)
        /// </summary>
        public static void SerialContinueWithIf(this Task<bool> task, Func<Task> func)
        {
            SerialTaskContainer.AddTaskQueueIf(task, func);
        }
    }
}

/*
 * Builds already-completed tasks and runs task-returning functions one after another, stopping at
 * the first false. Sequence hands a single enumerator and completion source to InvokeNext.
 * InvokeNext drains synchronously finished steps in a loop, and for a pending step it resumes from
 * that task's continuation. Finish turns a stopping task into the overall result, and every exit
 * path disposes the enumerator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// タスクを扱うユーティリティ
    /// </summary>
    public static class TaskUtility
    {
        /// <summary>
        /// 結果がtrueで完了済みのタスク
        /// </summary>
        public static Task<bool> True
        {
            // Each read creates a new completed task rather than returning a cached one.
            get { return AsTask(true); }
        }

        /// <summary>
        /// 結果がfalseで完了済みのタスク
        /// </summary>
        public static Task<bool> False
        {
            get { return AsTask(false); }
        }

        /// <summary>
        /// 値を結果に持つ完了済みのタスクを返します。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="value">タスクの結果</param>
        public static Task<T> AsTask<T>(this T value)
        {
            var taskSource = new TaskCompletionSource<T>();
            taskSource.SetResult(value);
            return taskSource.Task;
        }

        /// <summary>
        /// 処理を順番に一つずつ実行します。
        /// 前の処理のタスクが完了してから次の処理を呼び出し、falseを返した処理があればそこで中断してfalseを返します。
        /// 全ての処理がtrueで完了した場合（処理が無い場合も）はtrueを返します。
        /// 処理がnullのタスクを返した場合は完了(true)として扱います。
        /// </summary>
        /// <param name="funcs">タスクを返す処理の列</param>
        public static Task<bool> Sequence(this IEnumerable<Func<Task<bool>>> funcs)
        {
            var taskSource = new TaskCompletionSource<bool>();
            // A null funcs throws NullReferenceException here, before any task exists. If every
            // step finishes synchronously, the returned task is already complete.
            InvokeNext(funcs.GetEnumerator(), taskSource);
            return taskSource.Task;
        }

        /// <summary>
        /// 次の処理を呼び出し、完了したらさらに次の処理へ進みます。
        /// </summary>
        private static void InvokeNext(IEnumerator<Func<Task<bool>>> enumerator, TaskCompletionSource<bool> taskSource)
        {
            // Looping instead of recursing keeps the stack flat while steps keep returning
            // already-finished true tasks.
            while (true)
            {
                Task<bool> task;
                try
                {
                    if (!enumerator.MoveNext())
                    {
                        enumerator.Dispose();
                        taskSource.TrySetResult(true);
                        return;
                    }
                    task = enumerator.Current();
                }
                catch (Exception e)
                {
                    enumerator.Dispose();
                    // Exceptions from MoveNext or from calling a step fault the overall task
                    // instead of escaping to the caller.
                    taskSource.TrySetException(e);
                    return;
                }

                // && binds tighter than ||, so a null task skips ahead, while a non-null task must
                // have run to completion with true.
                if (task == null || task.Status == TaskStatus.RanToCompletion && task.Result)
                {
                    //完了済みならそのまま次へ
                    continue;
                }
                if (task.IsCompleted)
                {
                    // A task already completed with false, a fault or a cancellation ends the
                    // sequence at once.
                    Finish(task, enumerator, taskSource);
                    return;
                }

                // ExecuteSynchronously starts the next step on the thread that finished this one.
                // Because the continuation shares the same enumerator, steps never overlap. For
                // example, with the steps true, pending-then-true and false, the third step ends
                // the sequence with false.
                task.ContinueWith(p =>
                {
                    if (p.Status == TaskStatus.RanToCompletion && p.Result)
                    {
                        InvokeNext(enumerator, taskSource);
                    }
                    else
                    {
                        Finish(p, enumerator, taskSource);
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
                return;
            }
        }

        /// <summary>
        /// falseで完了した、または失敗したタスクで全体を終えます。
        /// </summary>
        private static void Finish(Task<bool> task, IEnumerator<Func<Task<bool>>> enumerator, TaskCompletionSource<bool> taskSource)
        {
            enumerator.Dispose();
            if (task.IsFaulted)
            {
                // Passes on all inner exceptions, so the result faults with the same set rather
                // than a nested AggregateException.
                taskSource.TrySetException(task.Exception.InnerExceptions);
            }
            else if (task.IsCanceled)
            {
                taskSource.TrySetCanceled();
            }
            else
            {
                //falseが返ったのでここで中断
                taskSource.TrySetResult(false);
            }
        }
    }
}

/*
 * Implements the async context on top of the framework's TaskContext: dispatcher calls run through
 * RunOnContext, and requests run on the thread pool. Three completion sources signal room load,
 * main view load and main view init. Exceptions go to the web view's unhandled exception handler.
 * Reset, which the constructor also calls, completes any pending room load with false and creates
 * fresh main view sources.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Async;

namespace QuestNotesClientHtml.Manager
{
    /// <summary>
    /// HTMLクライアントの非同期コンテキストです。
    /// ディスパッチャーはフレームワークの TaskContext.RunOnContext です。
    /// </summary>
    public class HtmlAsyncContext : IAsyncContext
    {
        public HtmlAsyncContext()
        {
            Reset();
        }

        public TaskCompletionSource<bool> RoomLoadTask { get; set; }

        public TaskCompletionSource<bool> MainViewLoadTask { get; set; }

        public TaskCompletionSource<bool> MainViewInitTask { get; set; }

        public Task DispatcherBeginInvoke(Action action)
        {
            // The returned task is already complete when this method returns. It has finished if
            // RunOnContext returned, and it is faulted with the same exception otherwise.
            try
            {
                TaskContext.RunOnContext(action);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                OnException(e);
                return Task.FromException(e);
            }
        }

        public Task DispatcherBeginInvoke<T>(Action<T> action, T arg)
        {
            return DispatcherBeginInvoke(() => action(arg));
        }

        public void DispatcherBeginInvokeContinueWithRoomLoad(Action action)
        {
            // The property is read once, so a concurrent Reset setting it to null cannot slip
            // between the check and the use.
            var roomLoadTask = RoomLoadTask;
            if (roomLoadTask == null)
            {
                DispatcherBeginInvoke(action);
                return;
            }
            // ContinueWith runs whatever the result, so the action is dispatched after the room
            // loads and also after Reset releases it with false.
            roomLoadTask.Task.ContinueWith(p => DispatcherBeginInvoke(action));
        }

        public Task InvokeHandled(Action action)
        {
            // Task.Run moves the dispatch off the calling thread. Because the delegate returns a
            // Task, the returned task is unwrapped and completes with the inner dispatch task.
            return Task.Run(() => DispatcherBeginInvoke(action));
        }

        /// <summary>
        /// 通信処理を非同期に実行します。isIgnore の場合、通信の失敗は通知しません。
        /// </summary>
        public void RequestAsync(Action action, bool isIgnore)
        {
            // The caller gets no task, so failures are only reported through OnException, and only
            // when isIgnore is false.
            Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (!isIgnore)
                    {
                        OnException(e);
                    }
                }
            });
        }

        public Task Delay(TimeSpan timeSpan)
        {
            return Task.Delay(timeSpan);
        }

        public Task WhenAll(IEnumerable<Task> tasks)
        {
            return Task.WhenAll(tasks);
        }

        public Task WhenAll(params Task[] tasks)
        {
            return Task.WhenAll(tasks);
        }

        public void Reset()
        {
            // A pending room load is released with false, so continuations waiting on it run
            // instead of waiting forever.
            if (RoomLoadTask != null)
            {
                RoomLoadTask.TrySetResult(false);
            }
            RoomLoadTask = null;
            // Fresh sources are created on every reset, so sources completed in the previous
            // session are not reused.
            MainViewLoadTask = new TaskCompletionSource<bool>();
            MainViewInitTask = new TaskCompletionSource<bool>();
        }

        private static void OnException(Exception e)
        {
            BindManager.Instance.WebView.OnUnhandledException(e);
        }
    }
}

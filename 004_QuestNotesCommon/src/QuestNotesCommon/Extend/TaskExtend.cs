/*
 * Continuation helpers that compose Tasks in callback style, without async/await. The core is
 * ContinueWithHandled: it runs a continuation in any final state of the antecedent, catches
 * exceptions, rethrows them and also posts an InvalidAsyncOperationException onto the dispatcher
 * so the error surfaces on the main thread. Nearly every other helper builds on it, so exceptions
 * thrown inside their callbacks are reported the same way. Around it sit helpers that flatten
 * nested tasks (AsSequence), relay results into a TaskCompletionSource (PassThrough), compare a
 * value read before and after a task (WithPin), continue only on a true result (ContinueWithIf),
 * marshal work to the dispatcher through UserDataManager.AsyncContext and add delays.
 */
using System;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Async;

namespace QuestNotesCommon.Extend
{
    /// <summary>
    /// Taskの機能を拡張します。
    /// </summary>
    public static class TaskExtend
    {
        /// <summary>
        /// 次の処理を非同期的に待つタスクを返します。
        /// </summary>
        /// <param name="task">タスク</param>
        public static Task AsSequence(this Task<Task> task)
        {
            // Waits for the outer task, then the inner task it produced, then completes with true.
            // Reading p.Result of a faulted outer task throws inside the handled continuation,
            // which routes the exception to the dispatcher.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            
            // The inner task's final state is not inspected; any completion, faulted included,
            // sets true.
            task.ContinueWithHandled(p =>
                p.Result.ContinueWithHandled(p2 => taskSource.SetResult(true)));

            return taskSource.Task;
        }

        /// <summary>
        /// 次の処理を非同期的に待つタスクを返します。
        /// </summary>
        /// <param name="task">タスク</param>
        public static Task<T> AsSequence<T>(this Task<Task<T>> task)
        {
            TaskCompletionSource<T> taskSource = new TaskCompletionSource<T>();

            // The inner task's result, or its exception, is relayed to taskSource through
            // PassThrough<T>.
            task.ContinueWithHandled(p => p.Result.PassThrough(taskSource));

            return taskSource.Task;
        }

        /// <summary>
        /// シーケンシャルメソッドを言語的に非同期メソッド相当に実行可能にする拡張メソッドです。
        /// </summary>
        /// <param name="task">タスク</param>
        public static Task<bool> AsSequence(this Task<Task<bool>> task)
        {
            // For Task<Task<bool>>, this overload is more specific than the generic one, so it is
            // chosen. It differs in treating a null inner task as success.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            //最初の処理
            task.ContinueWithHandled(p =>
                {
                    // A null inner task completes with true at once; calling ContinueWithHandled
                    // on null would otherwise throw.
                    if (p.Result == null)
                    {
                        taskSource.SetResult(true);
                        return; //相手が渡してきたのがnullなら、そのまま完了扱いにする
                    }
                    // The inner task's own bool is copied out, so an inner false yields false
                    // here.
                    p.Result.ContinueWithHandled(p2 => taskSource.SetResult(p2.Result)); //返値が違うのでいったんタスク変換
                });

            //返せ
            return taskSource.Task;
        }

        /// <summary>
        /// 非同期メソッドのタスクを別のタスククラスに渡します
        /// ウルトラ再帰の時などに役立ちます
        /// </summary>
        /// <param name="task">非同期メソッド等のタスク</param>
        /// <param name="source">渡すタスク</param>
        public static void PassThrough(this Task task,TaskCompletionSource<bool> source)
        {
            // Sets true on any completion of task, including faults. TrySetResult leaves an
            // already-completed source alone.
            task.ContinueWithHandled(p => 
                source.TrySetResult(true));
        }

        /// <summary>
        /// 非同期メソッドのタスクを別のタスククラスに渡します
        /// ウルトラ再帰の時などに役立ちます
        /// </summary>
        /// <param name="task">非同期メソッド等のタスク</param>
        /// <param name="source">渡すタスク</param>
        public static void PassThrough<T>(this Task<T> task,TaskCompletionSource<T> source)
        {
            task.ContinueWithHandled(p =>
                {
                    // A faulted task passes its AggregateException as one nested exception. A
                    // canceled task has no Exception, so reading p.Result then throws, and
                    // ContinueWithHandled reports that. Unlike TrySetResult, SetException throws
                    // if source is already complete.
                    if (p.Exception != null)
                        source.SetException(p.Exception);
                    else
                        source.TrySetResult(p.Result);
                });
        }

        /// <summary>
        /// プロセスに区間楔を打つメソッド。
        /// 処理の前後でfuncの値が一致した場合にtrueを返します。
        /// </summary>
        public static Task<bool> WithPin(this Task task,Func<object> func)
        {
            // func is called once right away, on the caller's thread, before the task finishes.
            // The second call runs in the continuation.
            TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();

            //処理前ベース
            object before = func();

            //完了後に
            task.ContinueWithHandled(p =>
                {
                    var res = false; //falseだったら値が合致しないので、つまり割り込みが入った
                    // For example, if func returns the same value both times the result is true;
                    // if another operation changed it in between, the result is false. A null
                    // before value throws when Equals is called on it.
                    object after = func();

                    //処理前後の値が合致するか
                    res = before.Equals(after);

                    // Any final state of the antecedent leads here, so a faulted task still yields
                    // a before/after comparison.
                    source.SetResult(res);
                });

            return source.Task;
        }

        /// <summary>
        /// ボードに楔を打つメソッド。
        /// 処理の間にボードの読み込み(UserDataManager.DateLoadScenario)が変わらなかった場合にtrueを返します。
        /// </summary>
        public static Task<bool> WithBoardPin(this Task task)
        {
            // Reports whether UserDataManager.DateLoadScenario kept the same value, by Equals,
            // across the task.
            return task.WithPin(() => UserDataManager.DateLoadScenario);
        }

        /// <summary>
        /// タスクの結果が満たされたら何かする拡張メソッド。
        /// 処理を行った場合はtrue、行わなかった場合はfalseを返す。
        /// </summary>
        public static Task<bool> ContinueWithIf(this Task<bool> task,Func<Task<bool>,Task> func)
        {
            // For a true result, func runs on the original task and this completes with true only
            // after func's task finishes. For a false result it completes with false and func
            // never runs.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            //終わったら
            task.ContinueWithHandled(p =>
                {
                    if (p.Result == true)
                    {
                        //処理を行う
                        func(task).ContinueWithHandled(result =>
                            {
                                //結果を満たす
                                taskSource.SetResult(true);
                            });
                    }
                    else
                    {
                        //できませんでした
                        taskSource.SetResult(false);
                    }
                });

            return taskSource.Task;
        }

        /// <summary>
        /// タスクの結果が満たされたら何かする拡張メソッド。
        /// 処理を行った場合はtrue、行わなかった場合はfalseを返す。
        /// </summary>
        public static Task<bool> ContinueWithIf(this Task<bool?> task, Func<Task<bool?>, Task> func)
        {
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            //終わったら
            task.ContinueWithHandled(p =>
            {
                // With bool?, both null and false take the else branch. For example, null yields
                // false and func is skipped.
                if (p.Result == true)
                {
                    //処理を行う
                    func(task).ContinueWithHandled(result =>
                    {
                        //結果を満たす
                        taskSource.SetResult(true);
                    });
                }
                else
                {
                    //できませんでした
                    taskSource.SetResult(false);
                }
            });

            return taskSource.Task;
        }

        /// <summary>
        /// タスクの結果が満たされたら何かする拡張メソッド。
        /// </summary>
        public static Task ContinueWithIf(this Task<bool> task, Action<Task<bool>> action)
        {
            //ハンドルで受け取る
            return task.ContinueWithHandled(p =>
            {
                // Unlike the Func overloads, this returns the continuation itself, with no result
                // showing whether action ran.
                if (p.Result == true)
                {
                    //処理を行う
                    action(task);
                }
            });
        }

        /// <summary>
        /// タスクの結果が満たされたら何かする拡張メソッド。
        /// </summary>
        public static Task ContinueWithIf(this Task<bool?> task, Action<Task<bool?>> action)
        {
            //ハンドルで受け取る
            return task.ContinueWithHandled(p =>
            {
                // A null result skips action, just as false does.
                if (p.Result == true)
                {
                    //処理を行う
                    action(task);
                }
            });
        }

        /// <summary>
        /// タスクを続行する時にメインスレッドに連続したタイミングで投げます
        /// </summary>
        public static Task SerialContinueWithOnDispatcher(this Task task, Action action)
        {
            // taskSource is set on the dispatcher right after action. The returned task therefore
            // means the action has run, not just that task has finished.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            //完了時に
            task.SerialContinueWith(() =>
            {
                // The task returned by DispatcherBeginInvoke is handed back to SerialContinueWith.
                return UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                    {
                        action(); //主要なコード
                        taskSource.SetResult(true); //終了させる
                    });
            });

            return taskSource.Task;
        }

        /// <summary>
        /// ハンドルされた例外を投げるContinueWithです
        /// </summary>
        public static Task ContinueWithHandled(this Task task, Action<Task> action)
        {
            // Adapts an Action into the Func<Task, T> overload with T = bool, so one try/catch
            // implementation serves both.
            return task.ContinueWithHandled<bool>(p =>
                {
                    action(p);
                    return true;
                });
        }

        /// <summary>
        /// ハンドルされた例外を投げるContinueWithです
        /// </summary>
        public static Task ContinueWithHandled<T>(this Task<T> task, Action<Task<T>> action)
        {
            // The lambda calls action with a Task<T>, so overload resolution picks
            // ContinueWithHandled<T, T2> with T2 = bool.
            return task.ContinueWithHandled(p =>
                {
                    action(p);
                    return true;
                });
        }
        /// <summary>
        /// ハンドルされた例外を投げるContinueWithです
        /// </summary>
        public static Task<T> ContinueWithHandled<T>(this Task task, Func<Task, T> action)
        {
            // No continuation options are given, so this runs whether the antecedent succeeded,
            // faulted or was canceled.
            return task.ContinueWith<T>(p =>
                {
                    try
                    {
                        return action(p);
                    }
                    catch (Exception e)
                    {
                        // The wrapped exception is thrown on the dispatcher so it is not lost in
                        // an unobserved task. The rethrow below also faults the returned task.
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                            {
                                throw new InvalidAsyncOperationException(e, "invoke handeled");
                            });
                        // A bare throw keeps the original stack trace of e for whoever observes
                        // the returned task.
                        throw;
                    }
                });
        }

        /// <summary>
        /// ハンドルされた例外を投げるContinueWithです
        /// </summary>
        public static Task<T2> ContinueWithHandled<T,T2>(this Task<T> task, Func<Task<T>, T2> action)
        {
            // Same behaviour as the Task overload, but typed on Task<T> so action receives the
            // typed antecedent. Only the message text differs.
            return task.ContinueWith<T2>(p =>
            {
                try
                {
                    return action(p);
                }
                catch (Exception e)
                {
                    UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                        {
                            throw new InvalidAsyncOperationException(e, "invoke handeled t");
                        });
                    throw;
                }
            });
        }

        /// <summary>
        /// ダイバダージャー版ContinueWithです
        /// </summary>
        public static Task ContinueWithOnDispatcher(this Task task, Action<Task> action)
        {
            // action runs on the dispatcher with the completed antecedent, passed as the state
            // argument. The returned task completes only after action returns; if action throws,
            // it stays pending.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            task.ContinueWithHandled(p =>
            {
                //ダイバダージャーから呼ぶ
                UserDataManager.AsyncContext.DispatcherBeginInvoke(taskResult =>
                    {
                        action(taskResult);
                        taskSource.SetResult(true);
                    }, p);
            });
            return taskSource.Task;
        }

        /// <summary>
        /// ダイバダージャー版ContinueWithです
        /// </summary>
        /// <typeparam name="TResult">戻り値の型</typeparam>
        public static Task<TResult> ContinueWithOnDispatcher<TResult>(this Task task, Func<Task, TResult> action)
        {
            // The value returned by action on the dispatcher becomes the result of the returned
            // task.
            TaskCompletionSource<TResult> taskSource = new TaskCompletionSource<TResult>();
            task.ContinueWithHandled(p =>
            {
                //ダイバダージャーから呼ぶ
                UserDataManager.AsyncContext.DispatcherBeginInvoke(p2 => taskSource.SetResult(action(p2)), p);
            });
            return taskSource.Task;
        }

        /// <summary>
        /// ダイバダージャー版ContinueWithです
        /// </summary>
        public static Task ContinueWithOnDispatcher<T>(this Task<T> task, Action<Task<T>> action)
        {
            // Typed version of the Action overload. The completed Task<T> is passed to action on
            // the dispatcher.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            task.ContinueWithHandled(p =>
            {
                //ダイバダージャーから呼ぶ
                UserDataManager.AsyncContext.DispatcherBeginInvoke(taskResult =>
                    {
                        action(taskResult);
                        taskSource.SetResult(true);
                    }, p);
            });
            return taskSource.Task;
        }

        /// <summary>
        /// ダイバダージャー版ContinueWithです
        /// </summary>
        /// <typeparam name="TResult">戻り値の型</typeparam>
        public static Task<TResult> ContinueWithOnDispatcher<T,TResult>(this Task<T> task, Func<Task<T>, TResult> action)
        {
            // Typed version of the Func overload. action's value on the dispatcher becomes the
            // result.
            TaskCompletionSource<TResult> taskSource = new TaskCompletionSource<TResult>();
            task.ContinueWithHandled(p =>
            {
                //ダイバダージャーから呼ぶ
                UserDataManager.AsyncContext.DispatcherBeginInvoke(p2 => taskSource.SetResult(action(p2)), p);
            });
            return taskSource.Task;
        }

        /// <summary>
        /// ダイバダージャー版ContinueWithIfです
        /// </summary>
        public static Task ContinueWithIfOnDispatcher(this Task<bool> task, Action<Task<bool>> action)
        {
            // The task from DispatcherBeginInvoke fits ContinueWithIf's Func<Task<bool>, Task>, so
            // completion waits for the dispatcher. The bool result is returned typed as plain
            // Task.
            return task.ContinueWithIf(p =>
                {
                    return UserDataManager.AsyncContext.DispatcherBeginInvoke(action, p);
                });
        }

        /// <summary>
        /// ダイバダージャー版ContinueWithIfです
        /// </summary>
        public static Task<bool> ContinueWithIfOnDispatcher(this Task<bool?> task, Action<Task<bool?>> action)
        {
            // Same as above for bool?, but the Task<bool> is returned, false when the result was
            // null or false.
            return task.ContinueWithIf(p =>
            {
                return UserDataManager.AsyncContext.DispatcherBeginInvoke(action, p);
            });
        }

        /// <summary>
        /// 非同期メソッド内等で使う遅延メソッドです。
        /// </summary>
        public static Task Delay(this Task task, TimeSpan timeSpan)
        {
            // The delay starts only after task completes, so the total wait is task's duration
            // plus timeSpan.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            task.ContinueWithHandled(p =>
                {
                    //Task.Delayは戻り値があるので、ハンドルして値だけ渡す
                    UserDataManager.AsyncContext.Delay(timeSpan).ContinueWithHandled(p2 => taskSource.SetResult(true));
                });
            return taskSource.Task;
        }

        /// <summary>
        /// 非同期メソッド内等で使う遅延メソッドです。
        /// </summary>
        public static Task<T> Delay<T>(this Task<T> task,TimeSpan timeSpan)
        {
            TaskCompletionSource<T> taskSource = new TaskCompletionSource<T>();
            // After the delay, the antecedent's result is forwarded. If the antecedent faulted,
            // reading p.Result throws in the inner continuation and is reported through
            // ContinueWithHandled.
            task.ContinueWithHandled(p =>
            {
                //Task.Delayは戻り値があるので、ハンドルして値だけ渡す
                UserDataManager.AsyncContext.Delay(timeSpan).ContinueWithHandled(p2 => taskSource.SetResult(p.Result));
            });
            return taskSource.Task;
        }
    }
}

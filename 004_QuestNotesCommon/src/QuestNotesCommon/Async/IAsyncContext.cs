using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.Async
{
    /// <summary>
    /// 非同期処理とUIスレッド(ディスパッチャー)への受け渡しを行うコンテキストのインターフェースです。
    /// 起動時に UserDataManager.AsyncContext に設定されます。
    /// </summary>
    public interface IAsyncContext
    {
        /// <summary>
        /// ルームへの入室・作成の完了を待つタスクを取得または設定します。
        /// </summary>
        TaskCompletionSource<bool> RoomLoadTask { get; set; }

        /// <summary>
        /// メイン画面の読み込み完了を待つタスクを取得または設定します。
        /// </summary>
        TaskCompletionSource<bool> MainViewLoadTask { get; set; }

        /// <summary>
        /// メイン画面の初期化完了を待つタスクを取得または設定します。
        /// </summary>
        TaskCompletionSource<bool> MainViewInitTask { get; set; }

        /// <summary>
        /// 処理をディスパッチャーで実行します。
        /// </summary>
        /// <param name="action">処理</param>
        /// <returns>処理の完了を表すタスク</returns>
        Task DispatcherBeginInvoke(Action action);

        /// <summary>
        /// 引数つきの処理をディスパッチャーで実行します。
        /// </summary>
        /// <param name="action">処理</param>
        /// <param name="arg">処理に渡す引数</param>
        /// <returns>処理の完了を表すタスク</returns>
        Task DispatcherBeginInvoke<T>(Action<T> action, T arg);

        /// <summary>
        /// ルームの読み込みが終わってから処理をディスパッチャーで実行します。
        /// </summary>
        /// <param name="action">処理</param>
        void DispatcherBeginInvokeContinueWithRoomLoad(Action action);

        /// <summary>
        /// 処理を非同期に実行し、例外はハンドルされた例外として通知します。
        /// </summary>
        /// <param name="action">処理</param>
        /// <returns>処理の完了を表すタスク</returns>
        Task InvokeHandled(Action action);

        /// <summary>
        /// 通信処理を非同期に実行します。
        /// </summary>
        /// <param name="action">通信処理</param>
        /// <param name="isIgnore">ネットワーク状態によって処理を行わないときにtrue</param>
        void RequestAsync(Action action, bool isIgnore);

        /// <summary>
        /// 指定時間後に完了するタスクを取得します。
        /// </summary>
        /// <param name="timeSpan">待ち時間</param>
        Task Delay(TimeSpan timeSpan);

        /// <summary>
        /// すべてのタスクの完了を待つタスクを取得します。
        /// </summary>
        /// <param name="tasks">タスク</param>
        Task WhenAll(IEnumerable<Task> tasks);

        /// <summary>
        /// すべてのタスクの完了を待つタスクを取得します。
        /// </summary>
        /// <param name="tasks">タスク</param>
        Task WhenAll(params Task[] tasks);

        /// <summary>
        /// ボードの切り替え時に、待機中のタスクを破棄して初期状態に戻します。
        /// </summary>
        void Reset();
    }
}

/*
 * Coordinates event execution for the local character. It tracks the current main EventInvoker,
 * queues invokers and progress instructions that arrive while another event is busy, interrupts or
 * suspends running events, and resolves event ids to EventData. Invokers report back through
 * OnStart, OnProcess and OnEnd: OnProcess makes a main event current, and OnEnd clears it, sends
 * end messages and starts the next queued invoker. Three lock objects guard the current invoker,
 * the progress queue and the invoker queue. _interruptTaskSource gates InterruptBy so that one
 * interrupt finishes before the next starts. Sync, skip and auto states combine into
 * EventProcessMode, and any change to them is pushed to the current invoker.
 */
namespace QuestNotesCommon.Model.Event
{
    using Bridge;
    using PhoneGapSharpCore;
    using QuestNotesCommon.Command;
    using QuestNotesCommon.Extend;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Message;
    using QuestNotesCommon.Utility;
    using QuestNotesCommon.View;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public abstract class EventManagerBase
    {
        #region constructor

        public EventManagerBase()
        {
            // Both setup methods attach handlers that call UpdateProcessIfAvailable when the
            // syncer or skip state changes.
            this.SetupEventSyncer();
            this.SetupEventSkipState();
            this.CheckMessageContainer = new CheckMessageContainer();
            this.OtherEventContainer = new OtherEventContainer();
            this.BackgroundEventWorker = new BackgroundEventWorker();
            _eventProgressesQueue = new List<EventProgress>();
            _eventInvokerQueue = new List<EventInvoker>();
               _eventProgressLocker = new object();
            _eventInvokerLocker = new object();
            _currentEventLocker = new object();
            // The interrupt gate starts already completed, so the first InterruptBy call proceeds
            // at once instead of waiting.
            _interruptTaskSource = new TaskCompletionSource<bool>();
            _interruptTaskSource.SetResult(true);
            _suspendTaskList = new List<Task>();
        }

        #endregion

        #region property

        /// <summary>
        /// ボード開始時イベントスキップするかどうか設定する。
        /// </summary>
        public abstract bool IsEnableBoardEnterEvent { get; }

        /// <summary>
        /// スキップ状態を取得あるいは設定する
        /// </summary>
        public EventSkipState SkipState { get; set; }
        /// <summary>
        /// 全員が揃ったら処理を継続するための機能を取得する。
        /// </summary>
        public EventSyncer EventSyncer { get; private set; }

        /// <summary>
        /// ほかの人によるパーソナルイベントを蓄積するクラスを取得する。
        /// </summary>
        public OtherEventContainer OtherEventContainer {get; private set;}

        /// <summary>
        /// バックグラウンドイベントを取得する
        /// </summary>
        public BackgroundEventWorker BackgroundEventWorker { get; private set; }

        /// <summary>
        /// 取得あるいは設定する
        /// </summary>
        public CheckMessageContainer CheckMessageContainer { get; set; }

        /// <summary>
        /// 現在実行中のメインのイベントがあるかどうか取得する。
        /// </summary>
        public bool HasMainEvent
        {
            get
            {
                return this.CurrentEventInvoker != null;
            }
        }

        /// <summary>
        /// パーソナルイベントが起動中であるかどうか取得する。
        /// </summary>
        private bool HasPersonalEvent
        {
            get
            {
                // Only the current invoker itself is checked, not its parents; HasBoardEvent, by
                // contrast, walks the parent chain.
                if (this.CurrentEventInvoker == null)
                {
                    return false;
                }
                return this.CurrentEventInvoker.InvokerType == EventInvokerType.Personal;
            }
        }
        #endregion

        #region method

        /// <summary>
        /// パーソナルイベントが起動している場合は待ち合せ、非アクティブ状態であることを知らせる
        /// </summary>
        /// <param name="task"></param>
        public Task SuspendIfPersonal(Task<bool> task)
        {
            // When a personal event is current, or suspend tasks are still pending, task is
            // recorded. The first recorded task suspends the current invoker, and later ones just
            // return a completed True. Each task's continuation removes it from the list, and when
            // the list empties, the saved invoker becomes current again and is resumed. With
            // neither condition met, nothing is suspended.
            lock (this._currentEventLocker)
            {
                // The Any() check is needed because Suspend sets CurrentEventInvoker to null,
                // which makes HasPersonalEvent false. Tasks arriving during the suspension are
                // still collected so the resume waits for all of them.
                if (this.HasPersonalEvent || this._suspendTaskList.Any())
                {
                    this._suspendTaskList.Add(task);
                    task.ContinueWithIfOnDispatcher(
                        p =>
                            {
                                lock (this._currentEventLocker)
                                {
                                    // The Contains check makes a late continuation do nothing when
                                    // Clear has already emptied the list.
                                    if (this._suspendTaskList.Contains(task))
                                    {
                                        this._suspendTaskList.Remove(task);
                                        if (this._suspendTaskList.Count == 0)
                                        {
                                            var suspendedInvoker = this._suspendedInvoker;
                                            this._suspendedInvoker = null;
                                            this.CurrentEventInvoker = suspendedInvoker;
                                            suspendedInvoker.Resume();
                                        }
                                    }
                                }
                            });

                   //パーソナル系のイベントが終わる前に複数のタスクが登録される可能性があるので1個以上の場合は抜ける。
                    if (this._suspendTaskList.Count > 1)
                    {
                        // A count above one means an earlier task already called Suspend, so
                        // suspending again would overwrite _suspendedInvoker with null.
                        return TaskUtility.True;
                    }

                    // The count is exactly one here, so the list was empty before and
                    // HasPersonalEvent was true, which guarantees Suspend sees a non-null
                    // CurrentEventInvoker.
                    return this.Suspend();
                }

                return TaskUtility.True;
            }
        }

        /// <summary>
        /// 盤面イベントが起動しているかどうか取得する。
        /// </summary>
        public bool HasBoardEvent
        {
            get
            {
                //メインイベントが起動していないとそもそも処理しない
                if (this.CurrentEventInvoker == null)
                {
                    return false;
                }

                //現在実行中のイベントが再帰的に親を見たときにボードのイベントだった場合はその時点でTrueを返す。
                for (var currentInvoker = this.CurrentEventInvoker; currentInvoker != null; currentInvoker = currentInvoker.ParentInvoker)
                {
                    // For example, a Personal invoker whose parent is a Board invoker yields true;
                    // a chain holding only Personal and Inherit invokers yields false.
                    if (currentInvoker.InvokerType == EventInvokerType.Board)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// イベント起動。起動したイベントの実行結果を受け取りたい場合はTaskを返す。
        /// </summary>
        /// <param name="invoker"></param>
        /// <returns></returns>
        public Task<bool> Invoke(EventInvoker invoker)
        {
            // Returns the invoker's own task, so the caller sees that invoker's result.
            return invoker.Invoke();
        }

        /// <summary>
        /// 指定されたEventInvokerを順番に完了するまで処理する
        /// </summary>
        /// <param name="invokers"></param>
        /// <returns></returns>
        public Task<bool> Invoke(IEnumerable<EventInvoker> invokers)
        {
            // Each invoker is wrapped in a factory, so no invoker starts until Sequence calls its
            // factory; this lets Sequence run them one after another.
            var invokerTasks = invokers.Select(p => new Func<Task<bool>>(() => this.Invoke(p)));
            return invokerTasks.Sequence();
        }

        /// <summary>
        /// 現在のイベントを非アクティブな状態にをマークし再開可能な状態にする
        /// </summary>
        /// <returns></returns>
        private Task Suspend()
        {
            // The current invoker is saved before it is cleared so the continuation in
            // SuspendIfPersonal can restore and resume it. Clearing it through the property also
            // raises CurrentEventChanged and detaches it from EventSyncer.
            this._suspendedInvoker = this.CurrentEventInvoker;
            var suspend = this.CurrentEventInvoker.Suspend();
            this.CurrentEventInvoker = null;
            return suspend;
        }

        /// <summary>
        /// 現在実行中のイベントを中断しイベントを実行
        /// 再帰的に親を上っていき、パーソナルイベントでない場合は強制的にキャンセル状態にし中断する
        /// パーソナルイベントの場合は、現在発火中のパーソナルイベントを終了させる
        /// 呼び出し元にて、Awaitが動作している場合は、キャンセルの結果が返ることになる。
        /// </summary>
        /// <param name="newInvoker">次に呼び出すべきイベント</param>
        public void InterruptBy(EventInvoker newInvoker)
        {
            // If an earlier interrupt has not finished, the call is retried as a continuation of
            // that interrupt's task, so interrupts run one at a time in arrival order.
            lock (this._currentEventLocker)
            {
                //イベント中断中に来た場合は終わるまで待機
                if (!this._interruptTaskSource.Task.IsCompleted)
                {
                    this._interruptTaskSource.Task.ContinueWithIf(_ => this.InterruptBy(newInvoker));
                    return;
                }

                // A fresh, incomplete gate blocks further interrupts until the dispatcher
                // continuation below sets it.
                this._interruptTaskSource = new TaskCompletionSource<bool>();
                // Every interrupted invoker receives tempTaskSource.Task. That task is later fed
                // from newInvoker's Invoke task through PassThrough, so interrupted invokers are
                // tied to the new event's outcome.
                var tempTaskSource = new TaskCompletionSource<bool>();

                var cancelTasks = new List<Task>();

                // The current invoker is not interrupted when it is the very invoker being
                // started.
                if (this.CurrentEventInvoker != null && this.CurrentEventInvoker != newInvoker)
                {
                    cancelTasks.Add(this.CurrentEventInvoker.Interrupt(tempTaskSource.Task));
                }

                //次に実行するイベントの親が実行されている場合は親はここまでしか継続させない
                if (newInvoker.ParentInvoker != null)
                {
                    cancelTasks.Add(newInvoker.ParentInvoker.Interrupt(tempTaskSource.Task));
                }

                // A suspended invoker would otherwise resume later through SuspendIfPersonal, so
                // it is interrupted as well.
                if (this._suspendedInvoker != null)
                {
                    cancelTasks.Add(this._suspendedInvoker.Interrupt(tempTaskSource.Task));
                }

                // Only non-background entries of the worker are interrupted; entries flagged as
                // background keep running.
                foreach (var task in this.BackgroundEventWorker.GetAll().Where(p => !p.IsBackground))
                {
                    cancelTasks.Add(task.Interrupt(tempTaskSource.Task));
                }

                //Waitしているため進む機能は正しく動作しない。
                //InterruptによってWait側がキャンセルになるので必ず実行される
                //順番にするためにDispatcherを介して呼ぶ
                UserDataManager.AsyncContext.WhenAll(cancelTasks).ContinueWithOnDispatcher(
                    
                    (taskResult) =>
                    {
                        // This runs on the dispatcher once every interrupt task has completed.
                        // With an empty cancelTasks, WhenAll completes at once and no log message
                        // is written.
                        lock (this._currentEventLocker)
                        {
                            if (cancelTasks.Any())
                            {
                                UserDataManager.MainView.LogView.AddMessage("別のイベントが呼び出されため、実行中のイベントが中断されました。", null);
                            }
                            //もし呼び出し先イベントに親が設定されている状態の場合、親と呼び出し先が同一処理と判定されてしまうため削除する
                            newInvoker.ParentInvoker = null;
                            // The new invoker is reset to a foreground, parentless root acting for
                            // the operated character, so it is not treated as part of its former
                            // parent.
                            newInvoker.IsBackground = false;
                            newInvoker.ActorCharacterId = UserDataManager.OperateContext.GetCharacter().Id;
                            // The new event is started through UserDataManager.EventManager, and
                            // its result completes tempTaskSource.
                            UserDataManager.EventManager.Invoke(newInvoker).PassThrough(tempTaskSource);
                            // The gate opens only after the new event has started, so queued
                            // InterruptBy calls run after it.
                            this._interruptTaskSource.TrySetResult(true);
                        }
                    });
            }
        }

        /// <summary>
        /// 他の人が実行したイベントを実行する
        /// </summary>
        /// <param name="invoker"></param>
        public void InvokeByOther(EventInvoker invoker)
        {
            lock (this._currentEventLocker)
            {
                // 実行中のイベントと、プロパティIDが等しい(継続用のイベントライターからの呼び出し)場合はインボーカーのキャラクター情報だけ上書きして終了する。
                if (this.CurrentEventInvoker != null && this.CurrentEventInvoker.ContextId == invoker.ContextId)
                {
                    // Same ContextId means the other character is continuing the event already
                    // running here. Only InvokerCharacterId is updated, on the current invoker and
                    // every parent, and nothing new is started.
                    for (var currentInvoker = this.CurrentEventInvoker
                        ; currentInvoker != null
                        ; currentInvoker = currentInvoker.ParentInvoker)
                    {
                        currentInvoker.InvokerCharacterId = invoker.InvokerCharacterId;
                    }
                    
                    return;
                }

                // 他の人が実行するイベントがパーソナル以外の場合
                //キャラクターライターが使用している機能の場合は実行中のイベントよりも優先するためInterruptByを使用する
                if (invoker.InvokerType != EventInvokerType.Personal)
                {
                    // Non-personal events from others (Board, Party and so on) take priority and
                    // go through InterruptBy.
                    this.InterruptBy(invoker);
                    return;
                }

                // 他の人がパーソナルイベントを実行した場合で、自分もパーソナルイベントを実行中場合
                if (this.CurrentEventInvoker != null)
                {
                    //キャラクターライターが使用している機能の場合は実行中のイベントよりも優先するためInterruptByを使用する
                    this.CurrentEventInvoker.Interrupt(invoker);
                    return;
                }

                //実行中のイベントがない場合は普通に起動する。
                invoker.Invoke();
            }
        }

        /// <summary>
        /// イベントが開始される際の工程
        /// </summary>
        /// <param name="invoker"></param>
        public void OnStart(EventInvoker invoker)
        {
            if (invoker.IsBackground)
            {
                // Background invokers are tracked by BackgroundEventWorker and forced to Personal
                // type.
                this.BackgroundEventWorker.Add(invoker);
                invoker.InvokerType = EventInvokerType.Personal;
            }
        }

        /// <summary>
        /// イベント実行中に呼び出される工程
        /// </summary>
        /// <param name="invoker"></param>
        public void OnProcess(EventInvoker invoker)
        {
            if (invoker.IsMainEvent())
            {
                // Only main events become current; other invokers run without replacing
                // CurrentEventInvoker.
                this.CurrentEventInvoker = invoker;
            }
        }

        /// <summary>
        /// 現在実行中のイベントが終了次第順番に呼び出すEventInvokerをキューに登録しておく。
        /// </summary>
        /// <param name="invoker"></param>
        private void AddEventInvokerQueue(EventInvoker invoker)
        {
            lock (this._eventInvokerLocker)
            {
                // Queued invokers are started one per successful root OnEnd, oldest first.
                this._eventInvokerQueue.Add(invoker);
            }
        }

        /// <summary>
        /// 現在実行中のイベントキューに登録されている中で一致するほうを消して実行する。
        /// </summary>
        /// <param name="commandConsumer"></param>
        public void ApplyEventProgressQueue(CommandConsumerBase commandConsumer)
        {
            lock (this._eventProgressLocker)
            {
                // A null consumer or one whose task has completed can take no more instructions,
                // so the queue is left untouched.
                if (commandConsumer == null)
                {
                    return;
                }

                if (commandConsumer.Task.IsCompleted)
                {
                    return;
                }

                //一致するインストラクションがあれば取得し次のインストラクションを実行する
                var eventProgress = this._eventProgressesQueue.Where(p => p.IsMatch(commandConsumer)).FirstOrDefault();
                if (eventProgress != null)
                {
                    //送信者は的空であるためコマンドの実行者を実行対象にする。
                    commandConsumer.CallNext(eventProgress);

                    //消化しキューから削除する
                    this._eventProgressesQueue.Remove(eventProgress);
                    //複数同時起動実行の場合は再度実行する場合があるため実行する
                    if (commandConsumer is IMultiCallCommandConsumer)
                    {
                        // Multi-call consumers may take several instructions. The recursion
                        // repeats until none match or the consumer's task completes; for example,
                        // three matching queued items lead to three CallNext calls. The C# lock is
                        // re-entrant on the same thread, so the recursive call does not block.
                        this.ApplyEventProgressQueue(commandConsumer);
                    }
                }
            }
        }

        private void SetupEventSkipState()
        {
            this.SkipState = new EventSkipState();
            // Any skip-state change is pushed to the current invoker.
            this.SkipState.StateChanged += (s, e) => this.UpdateProcessIfAvailable();
        }

        private void SetupEventSyncer()
        {
            this.EventSyncer = new EventSyncer();
            // A change in the syncer's waiting state is also pushed to the current invoker.
            this.EventSyncer.HasWaitingChanged += this.EventSyncerHasWaitingChanged;
        }

        private void EventSyncerHasWaitingChanged(object sender, EventArgs e)
        {
            this.UpdateProcessIfAvailable();
        }

        public EventProcessMode EventProcessMode
        {
            get
            {
                // The checks run in priority order: waiting for other characters (Suspend) beats
                // Skip, Skip beats Auto, and Auto beats Default. For example, skip on together
                // with auto on yields Skip.
                if (this.EventSyncer.HasWaitingCharacter)
                {
                    return EventProcessMode.Suspend;
                }

                if (this.SkipState.IsSkipMode)
                {
                    return EventProcessMode.Skip;
                }

                if (this._isAutoMode)
                {
                    return EventProcessMode.Auto;
                }

                return EventProcessMode.Default;
            }
        }

        private bool _isAutoMode;
        public bool ToggleAutoMode()
        {
            // Flips the auto flag, logs the new state, pushes it to the current invoker and
            // returns the new value.
            var isAutoMode = !this._isAutoMode;
            this._isAutoMode = isAutoMode;

            if (this._isAutoMode)
            {
                UserDataManager.MainView.LogView.AddMessage("イベントを自動進行にしました。", null);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("イベントの自動進行を解除しました。", null);
            }

            this.UpdateProcessIfAvailable();
            return isAutoMode;
        }

        private void UpdateProcessIfAvailable()
        {
            lock (this._currentEventLocker)
            {
                if (this.CurrentEventInvoker != null)
                {
                    // UpdateEventProcess lets the running invoker react to the new
                    // EventProcessMode; with no current invoker this does nothing.
                    this.CurrentEventInvoker.UpdateEventProcess();
                }
            }
        }

        /// <summary>
        /// Separates path segments in ids that address a child event; GetEventData splits on its
        /// single character.
        /// </summary>
        private const string EventIdSplitter = "@";

        /// <summary>
        /// このIdから始まる場合はシナリオ中で定義しているイベントであることを表す
        /// </summary>
        public const string CommonIdPrefix = "common:";

        /// <summary>
        /// イベント処理が次に進むタイミングで呼ばれる
        /// </summary>
        /// <param name="progress"></param>
        public void CallNext(EventProgress progress)
        {
            // The "@eventSkip" command updates the skip state first and is then still forwarded
            // like any other progress.
            if (progress.CommandId == "@eventSkip")
            {
                this.SkipState.SetSkipState(progress);
            }

            lock (this._currentEventLocker)
            {
                if (this.CurrentEventInvoker != null)
                {
                    //イベント続行できなかったら予約登録する。
                    if (!this.CurrentEventInvoker.CallNext(progress))
                    {
                        // A progress the current invoker could not take is kept for
                        // ApplyEventProgressQueue.
                        this.AddEventProgressQueue(progress);
                    }
                }
                else
                {
                    //自分以外のキャラクターが出したインストラクションの場合は予約登録しておく。
                    if (progress.FromCharacterId != UserDataManager.Character.Id)
                    {
                        this.AddEventProgressQueue(progress);
                    }
                }
            }
        }

        /// <summary>
        /// Endメッセージを送信する必要があるイベントかどうか判定 
        /// </summary>
        /// <param name="invoker"></param>
        /// <returns></returns>
        private bool IsRequireSendEndMessage(EventInvoker invoker)
        {
            //バックグラウンドであることが優先される。
            if (invoker.IsBackground)
            {
                // Background wins over every other flag, so a background proxy sends no end
                // message. Any other proxy always sends one, and the rest follow
                // IsRequireEndNotify.
                return false;
            }

            if (invoker.IsProxy)
            {
                return true;
            }

            return invoker.IsRequireEndNotify;
        }

        /// <summary>
        /// イベント用の値をクリア
        /// </summary>
        /// <param name="invoker"></param>
        private void ClearEventState(EventInvoker invoker)
        {
            // Board and Party events use the notifier flags and clear the matching EventContextId.
            // Every other type uses IsRequireSendEndMessage.
            if (invoker.InvokerType == EventInvokerType.Board)
            {
                //他の人へボードのイベントが終了したことを知らせる。
                if (UserDataManager.IsBoardEventNotifier)
                {
                    SendEventEndMessage(invoker);
                }

                UserDataManager.Character.Board.EventContextId = null;
                this.OtherEventContainer.End(invoker.InvokerCharacterId);
            }
            else if (invoker.InvokerType == EventInvokerType.Party)
            {
                //パーティのイベントをこのキャラクターが終了したことを知らせる。
                if (UserDataManager.IsPartyEventNotifier)
                {
                    SendEventEndMessage(invoker);
                }

                // For Party, the end message is sent even without a party, but the context and
                // OtherEventContainer entry are cleared only when a party exists.
                if (UserDataManager.Character.Party != null)
                {
                    UserDataManager.Character.Party.EventContextId = null;
                    this.OtherEventContainer.End(invoker.InvokerCharacterId);
                }
            }
            else
            {
                //Endメッセージを送信が必要な？
                if (this.IsRequireSendEndMessage(invoker))
                {
                    SendEventEndMessage(invoker);
                }
            }
        }

        /// <summary>
        /// 異なるクラスタイプの親イベントの処理
        /// </summary>
        /// <param name="invoker"></param>
        private void OnEndDifferentTypeEventInvoker(EventInvoker invoker)
        {
            // OnEnd calls this only when the invoker has no parent or its parent has a different
            // type.
            this.ClearEventState(invoker);

            if (invoker.IsMainEvent())
            {
                //メインのイベントが終了した場合はキューに残っていたパーソナルなメッセージを削除する
                //残留データがあるので取り除いておく
                lock (this._eventProgressLocker)
                {
                    // Queued progress belonging to the finished main event's context would never
                    // be consumed, so it is removed.
                    this._eventProgressesQueue.RemoveAll(p => p.ContextId == invoker.ContextId);
                }

                this.CheckMessageContainer.Clear();
            }
            else
            {
                //親を呼び出さない場合はBackgroundとして処理する場合がある、その場合はBackgroundのリストから削除しておく
                this.BackgroundEventWorker.Remove(invoker);
            }
        }

        /// <summary>
        /// イベント終了メッセージを送信する
        /// </summary>
        /// <param name="invoker"></param>
        private static void SendEventEndMessage(EventInvoker invoker)
        {
            // The End message carries the event id, the type, the return value, ActorCharacterId
            // as target and InvokedFrom as invoker.
            var message = new EventInvokeMessage();
            message.InvokeMessageType = EventInvokeMessageType.End;
            message.Event = invoker.EventIdOrUrl;
            message.InvokerType = invoker.InvokerType;
            message.TargetCharacterId = invoker.ActorCharacterId;
            message.InvokerCharacterId = invoker.InvokedFrom;
            message.Return = invoker.ReturnValue;
            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }

        /// <summary>
        /// Invokerが終了を伝える場合に呼ばれる
        /// </summary>
        /// <param name="invoker">伝える側のプロパティ</param>
        /// <param name="isSuccess">成功したかどうか取得あるいは設定する。</param>
        public void OnEnd(EventInvoker invoker, bool isSuccess = true)
        {
            //キャラクターが持定のタイミングでEnd処理が呼ばれる場合があるのでその場合は除外する。
            if (UserDataManager.Character == null)
            {
                // Calls that arrive without a character loaded are ignored completely.
                return;
            }

            lock (this._currentEventLocker)
            {
                //Invokerの終了を伝えているInvokerが現在実行中のイベントのInvokerの場合は現在実行中フラグをなくす。
                if (this.CurrentEventInvoker == invoker)
                {
                    this.CurrentEventInvoker = null;
                }
            }

            //Monitorを独自に管理する場合は起動中のプロパティは終了を伝えず起動した場所へ直接キャンセル要求を送信する。
            if (invoker.ParentInvoker == null && invoker.CancelTask != null)
            {
                var partentCancelTask = invoker.CancelTask;
                invoker.CancelTask = null;
                partentCancelTask.TrySetResult(isSuccess);
                return;
            }

            if (invoker.IsParentEmptyOrDifferentType())
            {
                this.OnEndDifferentTypeEventInvoker(invoker);
            }

            if (invoker.ParentInvoker == null)
            {
                //パーソナルイベントやボードイベントからイベントを開始した場合はメインイベントは存在しないため実行しない。
                if (invoker.IsMainEvent())
                {
                    // Only a main root resets skip mode, tells the view the event ended and clears
                    // the variable monitor.
                    this.SkipState.IsSkipMode = false;
                    UserDataManager.MainView.OnEndEvent();
                    UserDataManager.VariableManager.VariableMonitor.Clear();
                }

                //次のイベント呼び出し油予約がなかったか確認する
                if (!invoker.IsBackground)
                {
                    lock (this._eventInvokerLocker)
                    {
                        //登録されているイベントは順番に実行する
                        if (isSuccess)
                        {
                            // Only foreground roots drive the queue. Success starts just the
                            // oldest queued invoker, and failure discards all of them. For
                            // example, with queue [A, B], success starts A while B waits for A's
                            // own OnEnd.
                            var nextInvoker = this._eventInvokerQueue.FirstOrDefault();
                            if (nextInvoker != null)
                            {
                                this._eventInvokerQueue.Remove(nextInvoker);
                                this.Invoke(nextInvoker);
                            }
                        }
                        else
                        {
                            this._eventInvokerQueue.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 現在実行中のイベントで処理できなかったインストラクションを予約登録する。
        /// </summary>
        /// <param name="progress"></param>
        private void AddEventProgressQueue(EventProgress progress)
        {
            lock (this._eventProgressLocker)
            {
                this._eventProgressesQueue.Add(progress);
            }
        }

        /// <summary>
        /// 指定したイベントIDに該当する<U+30A4><U+30D9><U+30F3><U+30C8><U+30C7><U+30FC><U+30BF>を取得する。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public EventData GetEventData(string id)
        {
            //common:から始まる場合はシナリオ中のイベントを取得する
            if (id.StartsWith(CommonIdPrefix))
            {
                // An id starting with "common:" is looked up only in the scenario events, with the
                // prefix removed. A miss returns null and does not fall back to the board.
                var eventData = UserDataManager.ScenarioData.EventList.Find(id.Replace(CommonIdPrefix, ""));
                if (eventData != null)
                {
                    return eventData;
                }
            }
            //@が含まれている場合(ボードのイベントの子イベントを取得する場合)
            else if (id.Contains(EventIdSplitter))
            {
                // An id holding "@" is a path: the first segment is looked up at top level, and
                // each later one among the previous result's ChildEvent. For example, "12@3" finds
                // board event "12" and then its child "3".
                var ids = id.Split(EventIdSplitter[0]);
                EventData eventData = null;
                foreach (var idItem in ids)
                {
                    if (eventData == null)
                    {
                        if (idItem.StartsWith(CommonIdPrefix))
                        {
                            eventData = UserDataManager.ScenarioData.EventList.Find(idItem.Replace(CommonIdPrefix,""));
                        }
                        else
                        {
                            eventData = UserDataManager.BoardData.EventList.Find(idItem);
                        }
                    }
                    else
                    {
                        eventData = eventData.ChildEvent.Find(idItem);
                    }
                }

                if (eventData != null)
                {
                    return eventData;
                }
            }
            //ボードからイベントを取得する
            else if (UserDataManager.BoardData != null)
            {
                var eventData = UserDataManager.BoardData.EventList.Find(id);
                if (eventData != null)
                {
                    return eventData;
                }
            }

            return null;
        }

        /// <summary>
        /// 読み込みイベントを同期して実行する
        /// </summary>
        /// <returns></returns>
        public Task<bool> LoadBoardEvent()
        {
            if (this.IsEnableBoardEnterEvent)
            {
                // Load events are started in the background before any of the checks below and are
                // not awaited.
                this.InvokeBoardLoadEventAsBackground();
            }

            //一度に複数人来た場合はボードの開始処理も含めて待ち合わせして一緒に開始する
            lock (this._currentEventLocker)
            {
                //イベント実行中には同期処理は行わない。
                if (this.CurrentEventInvoker != null)
                {
                    // While an event is running, no sync is attempted, and the caller gets the
                    // EventTask of the current context's root invoker.
                    return this.CurrentEventInvoker.GetContextRootInvoker().EventTask;
                }
            }

            //同期処理可能な場合は開始する。
            if (this.EventSyncer.CanSync())
            {
                TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
                this.EventSyncer.Sync().ContinueWithHandled(
                    p =>
                    {
                        // When Sync yields a task, its result is relayed; otherwise the board
                        // enter events are started here.
                        if (p.Result != null)
                        {
                            p.Result.PassThrough(taskSource);
                        }
                        else
                        {
                            this.StartBoardEventAsync().PassThrough(taskSource);
                        }
                    });
                return taskSource.Task;
            }

            if (!string.IsNullOrEmpty(UserDataManager.Character.CharacterBase.PlayerCharacter.EventPosition))
            {
                //イベント位置が保存されている場合は、次のコマンドから再開する
                var lastInvokerPosition = SerializeUtility.Deserialize<EventInvoker>(UserDataManager.Character.CharacterBase.PlayerCharacter.EventPosition);
                // A saved position resumes one command past the stored Index. For example, Index 4
                // resumes at 5.
                lastInvokerPosition.Index++;
                return UserDataManager.EventManager.Invoke(lastInvokerPosition);
            }

            return this.StartBoardEventAsync();
        }

        /// <summary>
        /// ボード読み込み時のバックグラウンドイベントを呼ぶ
        /// </summary>
        private void InvokeBoardLoadEventAsBackground()
        {
            // Collects the board's LoadEvent, when set, plus every Load ignition, and runs them in
            // sequence as background invokers; the returned task is discarded.
            var loadEventItems = new List<string>();
            if (!string.IsNullOrEmpty(UserDataManager.BoardData.LoadEvent))
            {
                loadEventItems.Add(UserDataManager.BoardData.LoadEvent);
            }
            //点火イベントを取得する。

            loadEventItems.AddRange(UserDataManager.BoardData.GetEventIgnitions(BoardEventIgnitionType.Load));

            this.Invoke(loadEventItems.Select(p => new EventInvoker { EventIdOrUrl = p, IsBackground = true }));
        }

        /// <summary>
        /// ボード開始時イベントを開始する
        /// </summary>
        /// <returns></returns>
        private Task<bool> StartBoardEventAsync()
        {
            // Starts as a completed True, so when enter events are disabled or the game is over
            // the caller continues at once.
            var result = TaskUtility.True;
            if (this.IsEnableBoardEnterEvent && !UserDataManager.ActionManager.SceneState.IsGameOver)
            {
                var enterIgnitionEvents = new List<string>();
                if (!string.IsNullOrEmpty(UserDataManager.BoardData.EnterEvent))
                {
                    enterIgnitionEvents.Add(UserDataManager.BoardData.EnterEvent);
                }

                enterIgnitionEvents.AddRange(UserDataManager.BoardData.GetEventIgnitions(BoardEventIgnitionType.Enter));

                // Each enter invoker gets the ContextId "Enter", the name of that enum value.
                var invokers = enterIgnitionEvents.Select(p => new EventInvoker { EventIdOrUrl = p, ContextId = BoardEventIgnitionType.Enter.ToString() });
                result = this.Invoke(invokers);
            }

            return result;
        }

        /// <summary>
        /// イベントが実行中かどうかを判定し、実行中でない場合は実行できるEventInvokerをリストから順番に実行する。
        /// </summary>
        /// <param name="invokers"></param>
        /// <returns></returns>
        public Task<bool> InvokeOrContinue(IEnumerable<EventInvoker> invokers)
        {
            // An empty list completes at once with True.
            if (!invokers.Any())
            {
                return TaskUtility.True;
            }

            //イベント起動中に来た場合は続きを起動する。
            lock (this._currentEventLocker)
            {
                if (this.CurrentEventInvoker != null)
                {
                    foreach (var invoker in invokers)
                    {
                        // While an event runs, the invokers are queued and started by later OnEnd
                        // calls, and the caller gets the last invoker's EventTask.
                        this.AddEventInvokerQueue(invoker);
                    }

                    return invokers.LastOrDefault().EventTask;
                }
                else
                {
                    //実行中のイベントがない場合は指定されたリストを順番に実行する。
                    return this.Invoke(invokers);
                }
            }
        }

        /// <summary>
        /// 別のパーソナルイベントが進行中の場合があるためパーソナルイベントの場合は専用の待ち合わせ用のクラスを介して実行する。
        /// </summary>
        /// <param name="invoker"></param>
        /// <returns></returns>
        public Task<bool> InvokePersonalEvent(EventInvoker invoker)
        {
            // Invokers that must run on this client run directly; the rest get a task from
            // OtherEventContainer.
            if (invoker.IsRequiredToRunByOwn(null))
            {
                return this.Invoke(invoker);
            }
            else
            {
                return this.OtherEventContainer.CreateEventTask(invoker);
            }
        }

        public Task<bool> InvokePersonalEvent(IEnumerable<EventInvoker> invokers)
        {
            // Each invoker is wrapped in a factory, so every one passes through the own-or-other
            // check in turn as Sequence reaches it.
            var invokerTasks = invokers.Select(p => new Func<Task<bool>>(() => this.InvokePersonalEvent(p)));
            return invokerTasks.Sequence();
        }

        /// <summary>
        /// 実行中のイベントなどの状態をクリアする。
        /// </summary>
        public void Clear()
        {
            // Break runs first, so the running invoker stops and is no longer current before the
            // queues and suspend state are dropped.
            this.Break();
            lock (this._eventInvokerLocker)
            {
                this._eventInvokerQueue.Clear();
                this._suspendedInvoker = null;
                this._suspendTaskList.Clear();
            }
            lock (this._eventProgressLocker)
            {
                this._eventProgressesQueue.Clear();
            }

            this.SkipState.IsSkipMode = false;
            this.EventSyncer.Clear();
            this.OtherEventContainer.Clear();
            this.BackgroundEventWorker.Clear();
            this.CheckMessageContainer.Clear();
            // The gate is replaced with an already completed source, so the next InterruptBy does
            // not wait on an interrupt left unfinished.
            this._interruptTaskSource = new TaskCompletionSource<bool>();
            this._interruptTaskSource.TrySetResult(false);
        }

        public event EventHandler CurrentEventChanged;
        private void OnCurrentEventChanged(EventArgs e)
        {
            if (this.CurrentEventChanged != null)
            {
                // Subscribers receive a null sender.
                this.CurrentEventChanged(null, e);
            }
        }

        /// <summary>
        /// 現在実行中のイベントを即座に終了させて指定されたイベントを実行する
        /// </summary>
        /// <param name="invokers"></param>
        /// <returns></returns>
        public Task<bool> BreakAndInvoke(IEnumerable<EventInvoker> invokers)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            // The new invokers start on the dispatcher only after Break's task completes, and
            // their combined result is relayed to the returned task.
            this.Break().ContinueWithOnDispatcher(p =>
            {
                this.Invoke(invokers).PassThrough(taskCompletionSource);
            });
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// 現在実行中のイベントを中断する
        /// </summary>
        public Task Break()
        {
            lock (this._currentEventLocker)
            {
                // With nothing running, the result is a completed True.
                if (this.CurrentEventInvoker == null)
                {
                    return TaskUtility.True;
                }

                var currentEventInvoker = this.CurrentEventInvoker;
                // The invoker is cleared before its Break runs, so it is no longer current when it
                // stops; OnEnd's equality check then finds nothing to clear.
                this.CurrentEventInvoker = null;
                return currentEventInvoker.Break();
            }
        }
        EventInvoker _currentEventInvoker;
        public EventInvoker CurrentEventInvoker
        {
            get
            {
                return this._currentEventInvoker;
            }

            set
            {
                // Assigning the same invoker does nothing. A new non-null invoker schedules
                // OnStartEvent on the dispatcher. Every change, null included, updates EventSyncer
                // and raises CurrentEventChanged.
                if (this._currentEventInvoker != value)
                {
                    this._currentEventInvoker = value;
                    // 値を設定する場合はイベント開始時
                    if (value != null)
                    {
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() => UserDataManager.MainView.OnStartEvent());
                    }

                    this.EventSyncer.EventInvoker = value;

                    this.OnCurrentEventChanged(new EventArgs());
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// 他のメソッドから_currentEventInvokerに設定することがあるのでロック用のオブジェクトを作っておく。
        /// </summary>
        object _currentEventLocker;
        /// <summary>
        /// インストラクションリストへのロック用のオブジェクト
        /// </summary>
        object _eventProgressLocker;

        /// <summary>
        /// 予約されたインストラクション群。他の人のイベントを勝手に起動するとエラーになるので予約しておく。
        /// </summary>
        List<EventProgress> _eventProgressesQueue;

        /// <summary>
        /// イベントの予約リストへのロック用のオブジェクト
        /// </summary>
        object _eventInvokerLocker;

        /// <summary>
        /// 順番に呼び出すイベントの予約リスト。他の人の<U+30A4><U+30D9><U+30F3><U+30C8>の初期化がされていない場合があるので予約しておく。
        /// </summary>
        List<EventInvoker> _eventInvokerQueue;

        /// <summary>
        ///  イベント中断中は新しいシーン移動を許可しないためのタスク
        /// </summary>
        TaskCompletionSource<bool> _interruptTaskSource;

        /// <summary>
        /// 中断中でもメイン以外のイベントを起動し続ける
        /// </summary>
        private List<Task> _suspendTaskList;

        /// <summary>
        /// 一時的に処理が停止しているEventInvoker
        /// </summary>
        private EventInvoker _suspendedInvoker;

        #endregion
    }
}

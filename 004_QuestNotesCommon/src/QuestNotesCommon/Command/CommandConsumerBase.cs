/*
 * Three-level hierarchy for command consumers. The non-generic base owns the completion
 * TaskCompletionSource and the Invoker, and holds default virtuals where CallNext completes with
 * true and Break completes with false. The two-parameter generic adds the typed Command from
 * SetData, a per-invoker command context and GoNext messaging, and the one-parameter generic fixes
 * that context to NoneCommandContext. A consumer is expected to get SetData, then Invoke, then one
 * completion.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// Commandに対する処理
    /// </summary>
    public abstract class CommandConsumerBase<T, TContext> : CommandConsumerBase where T : CommandBase where TContext:CommandContextBase,new()
    {
        /// <summary>
        /// このインスタンスがコマンドのインスタンスを参照できるプロパティ。
        /// </summary>
        public TContext Context
        {
            get
            {
                // The as-cast gives null when the invoker holds a context of some other type.
                return this.Invoker.CommandContext as TContext;
            }
            set
            {
                this.Invoker.CommandContext = value;
            }
        }

        protected virtual TContext CreateContext()
        {
            return new TContext();
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            // A context is created only when the invoker has none and the context type is not
            // NoneCommandContext. An existing context on the invoker is kept as it is.
            if (eventInvoker.CommandContext ==null && typeof(TContext) != typeof(NoneCommandContext) )
            {
                eventInvoker.CommandContext = this.CreateContext();
            }

            return base.Invoke(eventInvoker);
        }

        /// <summary>
        /// 進捗の確認などに利用するID
        /// </summary>
        public sealed override string CommandId
        {
            get
            {
                // Reads Command, so SetData must have run first.
                return this.Command.Id;
            }
        }

        /// <summary>
        /// このインスタンスが消費する対象のData
        /// </summary>
        public T Command { get; set; }

        public sealed override void SetData(object data)
        {
           
            // The as-cast leaves Command null when the data is not a T.
            this.Command = data as T;
        }


        /// <summary>
        /// ゲストにGoNextメッセージを送信します。
        /// </summary>
        protected void SendGoNextMessage(string value)
        {
            // The message identifies the command by its Id and the running event by invoker type
            // and context id.
            var message = new Message.EventGoNextMessage();
            message.CommandId = this.Command.Id;
            message.Value = value;
            message.InvokerType = this.Invoker.InvokerType;
            message.ContextId = this.Invoker.ContextId;

            UserDataManager.QuestNotesClient.SendMessage(message);
        }

        /// <summary>
        /// GoNextを操作者に送信する場合に呼ぶ
        /// </summary>
        protected void OperaterGoNext()
        {
            // The message is sent only when IsRequireProgressNotify(false) allows it, but the
            // command is completed with true either way.
            if (this.Invoker.IsRequireProgressNotify(false))
            {
                this.SendGoNextMessage(null);
            }

            this.TaskSource.TrySetResult(true);
        }
    }

    /// <summary>
    /// Commandに対する処理。これ自体はインスタンスを作成する機能を含む。具象クラスを作る場合は存在しないコンテキストも多い為以下のクラスで実装してください。
    /// </summary>
    public abstract class CommandConsumerBase<T> : CommandConsumerBase<T,NoneCommandContext> where T : CommandBase
    {
    }

    /// <summary>
    /// Commandに対する処理の基礎を構成する
    /// </summary>
    public abstract class CommandConsumerBase : IConsumer
    {
        /// <summary>
        /// Consumerが利用する対象を設定する
        /// </summary>
        public abstract void SetData(object data);

        /// <summary>
        /// 進捗の確認などに利用するID
        /// </summary>
        public abstract string CommandId { get; }

        public CommandConsumerBase()
        {
            // Each consumer instance gets its own completion source. Because completion uses
            // TrySetResult, the first result wins and later calls are ignored.
            this.TaskSource = new System.Threading.Tasks.TaskCompletionSource<bool>();
        }

        /// <summary>
        /// 完了通知用Taskを取得する。
        /// </summary>
        protected System.Threading.Tasks.TaskCompletionSource<bool> TaskSource { get; set; }

        /// <summary>
        /// 完了通知用Taskを取得する。
        /// </summary>
        public Task<bool> Task
        {
            get
            {
                return this.TaskSource.Task;
            }
        }

        /// <summary>
        /// CommandProgressが存在するとき、初期化が必要な場合の動作を定義する。
        /// </summary>
        public virtual Task Prepare(EventInvoker invoker)
        {
            // By default nothing needs preparing and an already-finished task is returned.
            return Utility.TaskUtility.True;
        }

        /// <summary>
        /// 表示方法の変更通知
        /// </summary>
        public virtual void OnChangedProcessMode()
        {
            return;
        }

        /// <summary>
        /// 完了通知
        /// </summary>
        /// <param name="value">返されてきた値。</param>
        public virtual void CallNext(EventProgress value)
        {
            this.TaskSource.TrySetResult(true);
        }

        /// <summary>
        /// 失敗終了通知
        /// </summary>
        public virtual void Break()
        {
            this.TaskSource.TrySetResult(false);
        }

        /// <summary>
        /// このインスタンスを消費する対象を取得または設定します。
        /// </summary>
        public EventInvoker Invoker { set; get; }

        public virtual Task<bool> Invoke(EventInvoker eventInvoker)
        {
            // Derived Invoke overrides call this first so that Invoker is set before they run.
            this.Invoker = eventInvoker;
            return this.TaskSource.Task;
        }

        /// <summary>
        /// バックグラウンドで処理します。
        /// </summary>
        /// <returns>InvokeAsBackgroundで確認が必要な場合は処理し終わったのちに戻ります</returns>
        public virtual Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            // Without an override, background execution is the same as a normal Invoke.
            return this.Invoke(eventInvoker);
        }
    }
}

/*
 * Carries a board object's jump, move or stop between clients and applies it when received. The
 * consumer picks one of three paths by RequestType. A Callback only reports the finished move,
 * keyed by ContextId, to the local move monitor. A Request suspends personal events until the move
 * finishes and then answers with a Callback. Any other type just applies the move. Every path that
 * applies or skips a move completes one TaskCompletionSource, and both the suspension and the
 * reply wait on that task.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using Extend = QuestNotesCommon.Extend;

namespace QuestNotesCommon.Message
{
    public class MoveMessage : CallbackMessageBase
    {
        [DataMember]
        public string TargetCharacterId { get; set; }

        [DataMember]
        public int X { get; set; }

        [DataMember]
        public int Y { get; set; }

        [DataMember]
        public MoveMessageType MoveMessageType { get; set; }

        [DataMember]
        public MoveSpeed Speed { get; set; }

        [DataMember]
        public bool IsBroadcast { get; set; }

        /// <summary>
        /// Compared with the board object's current MoveContext.UpdateAt to drop older moves from
        /// the same operator.
        /// </summary>
        [DataMember]
        public DateTime UpdateAt { get; set; }

        [DataMember]
        public MoveRequestType RequestType { get; set; }

        /// <summary>
        /// Copied into MoveContext.Id and echoed in the Callback reply, so the receiver can match
        /// the reply to its move.
        /// </summary>
        [DataMember]
        public string ContextId { get; set; }

        /// <summary>
        /// With these defaults, a message built without further setup is neither a request nor a
        /// callback and moves at default speed.
        /// </summary>
        public MoveMessage()
        {
            this.RequestType = Message.MoveRequestType.None;
            this.Speed = MoveSpeed.Default;
        }

        public override string ToString()
        {
            return string.Format("[{0}] {1} {2} {3} [{4},{5}] {6}", this.GetType().Name, this.RequestType, this.MoveMessageType, this.TargetCharacterId, this.X, this.Y, this.Speed);
        }
    }

    [ConsumerType(typeof(MoveMessage))]
    public class MoveMessageConsumer : MessageConsumerBase<MoveMessage>
    {
        public override void Invoke()
        {
            // Callbacks are handled first and return at once, so a reply never starts another move
            // or another reply.
            if (this.Message.RequestType == MoveRequestType.Callback)
            {
                // レスポンス
                if (this.Message.FromCharacterId != UserDataManager.Character.Id)
                {
                    UserDataManager.MoveMonitor.OnMoved(this.Message.ContextId);
                }

                return;
            }

            // Created before any early return, so every later path can complete it and pass its
            // task to ReplyIfRequest. For a Request, the event manager is handed this task before
            // the target is looked up.
            var passThroughTask = new TaskCompletionSource<bool>();
            if (this.Message.RequestType == MoveRequestType.Request)
            {
                // 要求
                UserDataManager.EventManager.SuspendIfPersonal(passThroughTask.Task);
            }

            // 移動オブジェクトのインスタンスを取得
            var bo = UserDataManager.Scene.GetBoardObject(this.Message.TargetCharacterId);

            if (bo == null)
            {
                // An unknown target still completes the task, so a requester gets its reply and
                // the suspension ends.
                passThroughTask.SetResult(true);
                ReplyIfRequest(passThroughTask.Task);
                return;
            }

            // Only moves from the same operator are compared. For example, if the current context
            // is stamped T+5s and the message T+3s, the message is ignored. Equal stamps, or a
            // move from another operator, go ahead.
            if (bo.MoveContext != null && bo.MoveContext.OperatedBy == this.Message.FromCharacterId && bo.MoveContext.UpdateAt > this.Message.UpdateAt)
            {
                // 同一操作によるものでかつ情報の日時が古ければ無視
                passThroughTask.SetResult(true);
                ReplyIfRequest(passThroughTask.Task);
                return;
            }

            Task passThroughBase = null;

            // Jump and Move both build a context from the message. Every other MoveMessageType
            // value falls to Stop.
            if (this.Message.MoveMessageType == MoveMessageType.Jump)
            {
                // 横移動
                var context = CreateContext();
                passThroughBase = bo.Jump(context);
            }
            else if (this.Message.MoveMessageType == MoveMessageType.Move)
            {
                // 歩行(縦横)
                var context = CreateContext();
                passThroughBase = bo.Move(context);
            }
            else
            {
                // 停止
                passThroughBase = bo.Stop(false);
            }

            // The reply is tied to passThroughTask, not to the board task directly.
            Extend.TaskExtend.PassThrough(passThroughBase, passThroughTask);
            ReplyIfRequest(passThroughTask.Task);
        }

        private void ReplyIfRequest(Task task)
        {
            // Only Request messages are answered. Plain moves complete silently.
            if (this.Message.RequestType == MoveRequestType.Request)
            {
                ReplyCallback(task);
            }
        }

        private MoveContext CreateContext()
        {
            // For plain moves the context sends no notification and uses IsThrough. OperatedBy and
            // UpdateAt are copied so that later messages' stale check compares against them.
            var context = new MoveContext()
            {
                Location = new Model.Board.Location(this.Message.X, this.Message.Y),
                Notification = MoveNotificationType.None,
                IsThrough = true,
                Speed = this.Message.Speed,
                OperatedBy = this.Message.FromCharacterId,
                UpdateAt = this.Message.UpdateAt,
                Id = this.Message.ContextId
            };

            if (this.Message.RequestType == MoveRequestType.Request)
            {
                // A Request switches to notifying both sides, turns IsThrough off and sets
                // IgnoreWait.
                context.Notification = MoveNotificationType.Both;
                context.IsThrough = false;
                context.IgnoreWait = true;
            }

            return context;
        }

        private void ReplyCallback(Task task)
        {
            // After the move task finishes, sends a Callback carrying only ContextId, target and
            // the original FromCharacterId. Coordinates, type and speed stay at their defaults.
            Extend.TaskExtend.ContinueWithHandled(task, p =>
            {
                var message = new MoveMessage();
                message.RequestType = MoveRequestType.Callback;
                message.ContextId = this.Message.ContextId;
                message.TargetCharacterId = this.Message.TargetCharacterId;
                message.FromCharacterId = this.Message.FromCharacterId;

                UserDataManager.QuestNotesClient.SendMessage(message, true);
            });
        }
    }
}

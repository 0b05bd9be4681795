/*
 * Tracks pending character moves as tasks keyed by move-context id and completes them when OnMoved
 * reports that id. The public Create methods send a move request message first and then register
 * the task, while CreateByEffect only registers. Because a completion may arrive before its task
 * is registered, unmatched ids are parked in a queue and consumed by the next Create with that id.
 * All list access happens under one lock. Clear fails every pending task with false, and Restore
 * re-runs a character's latest unfinished jump or move.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Board
{
    public class MoveMonitor
    {
        /// <summary>
        /// Pairs a move context and its message type with the completion source handed out as the
        /// caller's task.
        /// </summary>
        private class MonitorTask
        {
            public MoveContext Context { get; }

            public TaskCompletionSource<bool> TaskSource { get; }

            public MoveMessageType MoveMessageType { get; set; }

            public string CharacterId { get; set; }

            public MonitorTask(string characterId, MoveContext context, MoveMessageType moveMessageType)
            {
                CharacterId = characterId;
                Context = context;
                MoveMessageType = moveMessageType;
                TaskSource = new TaskCompletionSource<bool>();
            }

            public Task<bool> AsTask()
            {
                return TaskSource.Task;
            }
        }

        /// <summary>
        /// Context ids reported by OnMoved before any matching task existed.
        /// </summary>
        private List<string> _queues;

        private List<MonitorTask> _tasks;

        private object _locker;

        public MoveMonitor()
        {
            _locker = new object();
            _tasks = new List<MonitorTask>();
            _queues = new List<string>();
        }

        public void Clear()
        {
            lock (_locker)
            {
                // Iterates a snapshot because completion continuations remove tasks from this
                // list.
                foreach (var t in _tasks.ToList())
                {
                    t.TaskSource.TrySetResult(false);
                }
                _tasks.Clear();
                _queues.Clear();
            }
        }

        /// <summary>
        /// True only for an unoperated party member in the local character's party, and only when
        /// the local character is the party owner.
        /// </summary>
        private bool IsOwnPartyMember(BoardObject boardObject)
        {
            if (!boardObject.Character.IsPartyMember) return false;
            if (boardObject.Character.GetOperateBy() != null) return false;
            if (UserDataManager.Character.Party == null) return false;
            return UserDataManager.Character.IsSamePartyWith(boardObject.Character.Id) &&
                   UserDataManager.Character.Party.OwnerId == UserDataManager.Character.Id;
        }

        /// <summary>
        /// True for an unoperated party member whose party owner is logged in and is not the local
        /// character.
        /// </summary>
        private bool IsOtherPartyMember(BoardObject boardObject)
        {
            if (!boardObject.Character.IsPartyMember) return false;
            if (boardObject.Character.GetOperateBy() != null) return false;
            var c = DataContainer.DataContainerManager.CharacterContainer.Get(boardObject.Character.Party.OwnerId);
            if (c == null || !c.IsLogin) return false;
            return c.Id != UserDataManager.Character.Id;
        }

        /// <summary>
        /// Checks run in order. The operated character never needs it and members of the locally
        /// owned party never do. Members of another logged-in owner's party always do, as do
        /// characters that CharacterUtility says need no proxy. Otherwise the answer is the inverse
        /// of IsBoardEventNotifier.
        /// </summary>
        public bool IsRequireBridge(BoardObject boardObject)
        {
            var characterId = boardObject.Character.Id;
            if (characterId == UserDataManager.OperateContext.GetCharacter().Id) return false;
            if (IsOwnPartyMember(boardObject)) return false;
            if (IsOtherPartyMember(boardObject)) return true;
            if (!CharacterUtility.IsRequireProxy(characterId)) return true;
            return !UserDataManager.IsBoardEventNotifier;
        }

        public Task<bool> CreateByEffect(string characterId, MoveContext context)
        {
            return Create(characterId, context, MoveMessageType.Move);
        }

        public Task<bool> Create(string characterId, MoveContext context)
        {
            SendMoveRequestMessage(characterId, context, MoveMessageType.Move);
            return Create(characterId, context, MoveMessageType.Move);
        }

        public Task<bool> CreateJump(string characterId, MoveContext context)
        {
            SendMoveRequestMessage(characterId, context, MoveMessageType.Jump);
            return Create(characterId, context, MoveMessageType.Jump);
        }

        public Task<bool> CreateStop(string characterId)
        {
            var context = new MoveContext();
            SendMoveRequestMessage(characterId, context, MoveMessageType.Stop);
            return Create(characterId, context, MoveMessageType.Stop);
        }

        private Task<bool> Create(string characterId, MoveContext context, MoveMessageType type)
        {
            lock (_locker)
            {
                var mTask = new MonitorTask(characterId, context, type);
                // A completion that arrived first resolves the task immediately, and its parked id
                // is consumed.
                if (_queues.Contains(context.Id))
                {
                    mTask.TaskSource.SetResult(true);
                    _queues.Remove(context.Id);
                }
                _tasks.Add(mTask);
                var task = mTask.AsTask();
                // Each task removes itself from the list once completed, whether by OnMoved, Clear
                // or Restore.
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

        private void SendMoveRequestMessage(string characterId, MoveContext context, MoveMessageType type)
        {
            var msg = new MoveMessage();
            msg.X = context.Location.X;
            msg.Y = context.Location.Y;
            msg.Speed = context.Speed;
            msg.RequestType = MoveRequestType.Request;
            msg.TargetCharacterId = characterId;
            msg.MoveMessageType = type;
            msg.ContextId = context.Id;
            UserDataManager.QuestNotesClient.SendMessage(msg, true);
        }

        public void Restore(string characterId)
        {
            lock (_locker)
            {
                // Only the latest unfinished task is replayed; earlier ones for the same character
                // stay pending.
                var lastTask = _tasks
                    .Where(p => p.CharacterId == characterId)
                    .Where(p => p.Context != null)
                    .Where(p => !p.TaskSource.Task.IsCompleted)
                    .LastOrDefault();

                if (lastTask != null)
                {
                    var boardObject = UserDataManager.Scene.GetBoardObject(characterId);
                    if (lastTask.MoveMessageType == MoveMessageType.Jump)
                    {
                        // The original pending source is handed to PassThrough along with the new
                        // jump task.
                        boardObject.Jump(lastTask.Context).PassThrough(lastTask.TaskSource);
                    }
                    else if (lastTask.MoveMessageType == MoveMessageType.Move)
                    {
                        boardObject.Move(lastTask.Context).PassThrough(lastTask.TaskSource);
                    }
                    else
                    {
                        // A pending stop is simply completed as successful.
                        lastTask.TaskSource.SetResult(true);
                    }
                }
            }
        }

        public void OnMoved(string contextId)
        {
            lock (_locker)
            {
                // With no waiting task the id is parked, so a later Create with this context id
                // finishes at once; ids never claimed stay queued until Clear.
                var t =
                    _tasks
                        .Where(p => p.Context.Id == contextId && !p.TaskSource.Task.IsCompleted)
                        .FirstOrDefault();

                if (t != null)
                {
                    t.TaskSource.SetResult(true);
                }
                else
                {
                    _queues.Add(contextId);
                }
            }
        }
    }
}

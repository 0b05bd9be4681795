/*
 * Implements a wait point where an event pauses until the logged-in party characters, or the
 * logged-in characters in the scene, reach the same point. The consumer's context records
 * RequireCount, counted when the context is created, and the IDs of characters that have reported
 * in. Invoke marks the already-synced characters as waiting, then either sends a progress message
 * carrying the SyncId or completes at once. Reports then arrive through CallNext, which counts the
 * senders; once the count is reached, the notify-role side sends the go-next signal. An empty
 * report ends the wait through Synced, and Break clears the waiting flags and closes the waiting
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Command
{
    public class SyncedCommandContext : CommandContextBase
    {
        public string CommandId { get; set; }
    }

    [Header("イベントの進行待機")]
    [Category("イベント")]
    [Description("パーティーやボード内の他キャラクターのイベント進行を待ちます。")]
    [Shared]
    [RequiredAPI]
    [Browsable(false)]
    public class EventSyncCommand : CommandBase
    {
        /// <summary>
        /// When set, Synced moves the invoker's Index back by one before completing.
        /// </summary>
        public bool IsGenerated { get; set; }
        public EventSyncCommand()
        {
            SyncId = "";
        }
        [Header("待機ID")]
        [Description("IDを指定して待機することができます。。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public string SyncId { get; set; }

        [Header("タイプ")]
        [Description("どのプレイヤーと待機するかを指定します。")]
        public EventSyncType Type { get; set; }
    }

    public class EventSyncCommandContext : CommandContextBase
    {
        public EventSyncCommandContext()
        {
            SyncedCharacterIds = new HashSet<string>();
        }

        /// <summary>
        /// Holds the IDs of characters that sent a non-empty progress value; because it is a set,
        /// repeated reports from one character count only once.
        /// </summary>
        public HashSet<string> SyncedCharacterIds { get; set; }

        /// <summary>
        /// Taken from the logged-in characters at the moment CreateContext runs; later logins or
        /// logouts do not change it.
        /// </summary>
        public int RequireCount { get; set; }
    }

    [ConsumerType(typeof(EventSyncCommand))]
    public class EventSyncCommandConsumer : CommandConsumerBase<EventSyncCommand, EventSyncCommandContext>, IMultiCallCommandConsumer
    {
        public override void Break()
        {
            ClearWaitSyncState();
            UserDataManager.MainView.CloseWaitingWindow();
            base.Break();
        }

        /// <summary>
        /// Only characters still found in the container are reset; IDs that are no longer there are
        /// skipped.
        /// </summary>
        private void ClearWaitSyncState()
        {
            foreach (var syncedId in Context.SyncedCharacterIds)
            {
                var chara = DataContainerManager.CharacterContainer.Get(syncedId);
                if (chara != null)
                {
                    chara.IsWaitSync = false;
                }
            }
        }

        private IEnumerable<Character> GetWaitingCharacters()
        {
            // Party mode counts logged-in characters from GetPartyCharactersOrOwn, and any other
            // Type counts logged-in characters in the scene.
            if (Command.Type == EventSyncType.Party)
            {
                return UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.IsLogin);
            }
            else
            {
                return UserDataManager.Scene.GetCharacters().Where(p => p.IsLogin);
            }
        }

        protected override EventSyncCommandContext CreateContext()
        {
            return new EventSyncCommandContext { RequireCount = GetWaitingCharacters().Count() };
        }

        /// <summary>
        /// A non-empty Value is a report: the sender is added, and once the set reaches
        /// RequireCount the flags are cleared and the notify-role side sends go-next with a null
        /// ID. Below the count, the sender is only marked waiting. An empty or null Value ends the
        /// wait. Example: with RequireCount 3, reports from A, B and then A again leave the count
        /// at 2, so nothing is sent.
        /// </summary>
        public override void CallNext(EventProgress value)
        {
            if (!string.IsNullOrEmpty(value.Value))
            {
                Context.SyncedCharacterIds.Add(value.FromCharacterId);
                if (Context.SyncedCharacterIds.Count >= Context.RequireCount)
                {
                    ClearWaitSyncState();
                    if (Invoker.IsInNotifyRole())
                    {
                        SendGoNextMessage(null);
                    }
                }
                else
                {
                    var chara = DataContainerManager.CharacterContainer.Get(value.FromCharacterId);
                    if (chara != null)
                    {
                        chara.IsWaitSync = true;
                    }
                }
            }
            else
            {
                Synced();
            }
        }

        private void Synced()
        {
            UserDataManager.MainView.CloseWaitingWindow();
            if (Command.IsGenerated)
            {
                // The index is adjusted before the task completes, so it is already changed when
                // the waiting invoker resumes.
                Invoker.Index -= 1;
            }
            TaskSource.TrySetResult(true);
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            foreach (var syncedId in Context.SyncedCharacterIds)
            {
                var chara = DataContainerManager.CharacterContainer.Get(syncedId);
                if (chara != null)
                {
                    chara.IsWaitSync = true;
                }
            }
            // When no progress notification is needed, the command finishes at once, with no
            // message and no window.
            if (Invoker.IsRequireProgressNotify(true))
            {
                SendSyncMessage();
            }
            else
            {
                TaskSource.TrySetResult(true);
            }
            return TaskSource.Task;
        }

        private void SendSyncMessage()
        {
            // The waiting window appears only if the task is still unfinished two seconds later.
            UserDataManager.AsyncContext.Delay(TimeSpan.FromSeconds(2)).ContinueWithOnDispatcher(p =>
            {
                if (!TaskSource.Task.IsCompleted)
                {
                    UserDataManager.MainView.ShowWaitingWindow(false);
                }
            });
            // The message is sent right away, without waiting for the delay, so the two-second
            // timer only decides whether the window is shown.
            SendGoNextMessage(Command.SyncId);
        }
        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            return null;
        }
    }
}

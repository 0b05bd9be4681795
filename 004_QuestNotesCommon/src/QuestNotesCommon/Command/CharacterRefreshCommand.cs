/*
 * Defines a command that fully restores either one character or the whole party, and its consumer.
 * After waiting for all character loads, Run executes on the dispatcher. In the notify role it
 * sends a StatusMessage with Statuses.All for each affected character. An empty target ID means
 * every character returned by GetPartyCharactersOrOwn. An unknown ID is logged as an error, and in
 * every case the task completes with true.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [Shared]
    [Header("キャラクターの全回復")]
    [Category("キャラクター")]
    [RequiredAPI]
    [Description("キャラクターを全回復させます。")]
    public class CharacterRefreshCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.Compact; }
        }

        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Description("対象キャラクターのIDを指定します。")]
        [Header("対象ID")]
        public VariableProperty<string> TargetCharacterId { get; set; }

        public CharacterRefreshCommand()
        {
            TargetCharacterId = "";
        }

        public override string ToString()
        {
            // Mirrors the choice made in Run: an empty target is displayed as the whole party.
            if (string.IsNullOrEmpty(TargetCharacterId))
            {
                return string.Format("[{0}] パーティー全員", Name);
            }
            else
            {
                return string.Format("[{0}] キャラクター：{1}", Name, TargetCharacterId);
            }
        }
    }

    [ConsumerType(typeof(CharacterRefreshCommand))]
    public class CharacterRefreshCommandConsumer : CommandConsumerBase<CharacterRefreshCommand>
    {
        public override Task Prepare(EventInvoker invoker)
        {
            return UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll();
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // Resolved before the role check, so a variable-backed ID is read even in roles that
            // send nothing.
            var targetId = Command.TargetCharacterId.GetActualValue(eventInvoker);
            if (eventInvoker.IsInNotifyRole())
            {
                // Empty after resolution means broadcast: a party of three produces three separate
                // messages, one per character ID.
                if (string.IsNullOrEmpty(targetId))
                {
                    foreach (var c in UserDataManager.Character.GetPartyCharactersOrOwn())
                    {
                        SendRefreshMessage(c.Id);
                    }
                }
                else
                {
                    var character = DataContainerManager.CharacterContainer.Get(targetId);
                    if (character == null)
                    {
                        // Only the explicit-ID branch can fail. The party branch sends nothing,
                        // and logs nothing, if the enumeration is empty.
                        MasterUtility.AddLog("オブジェクトが見つかりません。", CommandLogType.Error);
                    }
                    else
                    {
                        SendRefreshMessage(character.Id);
                    }
                }
            }
            TaskSource.TrySetResult(true);
        }

        /// <summary>
        /// Builds one refresh request per character. The receiving side is left to interpret
        /// Statuses.All as a full restore.
        /// </summary>
        private static void SendRefreshMessage(string characterId)
        {
            var message = new StatusMessage();
            message.Status = Statuses.All;
            message.TargetCharacterId = characterId;
            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }
    }
}

/*
 * Defines a command that replaces or removes one entry in a character's action, reaction or
 * default AI list, and the consumer that applies it. After all character loads have finished, Run
 * executes on the dispatcher in the notify role. It picks the list that matches AIType and checks
 * the index. When AIItem is set, the entry at that index is overwritten; when AIItem is null, the
 * entry is removed. The whole updated list is then serialized into a CharacterDataMessage and
 * sent. Every path completes the task with true, including the not-found and out-of-range cases,
 * which are only logged.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [Category("キャラクター")]
    [Description("AIを操作します。")]
    [Browsable(false)]
    [Header("AIの操作")]
    [Shared]
    [RequiredAPI]
    public class CharacterAIChangeCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.OwnWithQuest; }
        }

        /// <summary>
        /// Not initialized by the constructor, so by default it is null, and a null AIItem makes
        /// Run remove the entry at Index instead of replacing it.
        /// </summary>
        public AIItem AIItem { get; set; }

        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Description("対象のIDを指定します。")]
        [Header("対象ID")]
        public VariableProperty<string> CharacterId { get; set; }

        [Header("インデックス")]
        [Description("操作するAIアイテムの番号を指定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Index { get; set; }

        [Description("操作するAIの種類を選択します。")]
        [Header("タイプ")]
        public AIType AIType { get; set; }

        public CharacterAIChangeCommand()
        {
            CharacterId = "";
            // Zero-based position into the selected AI list.
            Index = 0;
            AIType = AIType.Action;
        }
    }

    [ConsumerType(typeof (CharacterAIChangeCommand))]
    public class CharacterAIChangeCommandConsumer : CommandConsumerBase<CharacterAIChangeCommand>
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
            if (eventInvoker.IsInNotifyRole())
            {
                var targetId = Command.CharacterId.GetActualValue(eventInvoker);
                var index = Command.Index.GetActualValue(eventInvoker);
                var character = DataContainerManager.CharacterContainer.Get(targetId);
                if (character != null)
                {
                    // Maps AIType to the matching list on the character. Any other AIType value
                    // yields null, and the range check below is skipped in that case.
                    var aiItems = Command.AIType == AIType.Action ? character.CharacterBase.AIItems
                        : Command.AIType == AIType.Reaction ? character.CharacterBase.AIItemsReaction
                        : Command.AIType == AIType.Default ? character.CharacterBase.AIItemsDefault : null;
                    // Rejects indexes outside 0..Count-1. For example, with three items, index 3
                    // or -1 logs an error, completes the task and returns before any list is
                    // changed or any message is sent.
                    if (aiItems != null && (index < 0 || index >= aiItems.Count))
                    {
                        MasterUtility.AddLog("インデックスが範囲外です。", CommandLogType.Error);
                        TaskSource.TrySetResult(true);
                        return;
                    }
                    var message = new CharacterDataMessage();
                    // A non-null item overwrites the slot in place, so the list length stays the
                    // same.
                    if (Command.AIItem != null)
                    {
                        if (Command.AIType == AIType.Action)
                        {
                            character.CharacterBase.AIItems[index] = Command.AIItem;
                            message.Type = CharacterDataType.AI;
                            message.Value =
                                SerializeUtility.SerializeList(character.CharacterBase.AIItems);
                        }
                        else if (Command.AIType == AIType.Reaction)
                        {
                            character.CharacterBase.AIItemsReaction[index] = Command.AIItem;
                            message.Type = CharacterDataType.AIReaction;
                            message.Value =
                                SerializeUtility.SerializeList(character.CharacterBase.AIItemsReaction);
                        }
                        else if (Command.AIType == AIType.Default)
                        {
                            character.CharacterBase.AIItemsDefault[index] = Command.AIItem;
                            message.Type = CharacterDataType.AIDefault;
                            message.Value =
                                SerializeUtility.SerializeList(character.CharacterBase.AIItemsDefault);
                        }
                    }
                    else
                    {
                        // RemoveAt shifts later entries down: removing index 1 from [a, b, c]
                        // leaves [a, c]. A later command that uses the old index 2 would then be
                        // out of range.
                        if (Command.AIType == AIType.Action)
                        {
                            character.CharacterBase.AIItems.RemoveAt(index);
                            message.Type = CharacterDataType.AI;
                            message.Value =
                                SerializeUtility.SerializeList(character.CharacterBase.AIItems);
                        }
                        else if (Command.AIType == AIType.Reaction)
                        {
                            character.CharacterBase.AIItemsReaction.RemoveAt(index);
                            message.Type = CharacterDataType.AIReaction;
                            message.Value =
                                SerializeUtility.SerializeList(character.CharacterBase.AIItemsReaction);
                        }
                        else if (Command.AIType == AIType.Default)
                        {
                            character.CharacterBase.AIItemsDefault.RemoveAt(index);
                            message.Type = CharacterDataType.AIDefault;
                            message.Value =
                                SerializeUtility.SerializeList(character.CharacterBase.AIItemsDefault);
                        }
                    }
                    // The message carries the full serialized list rather than only the changed
                    // entry, so receivers can replace their copy wholesale.
                    UserDataManager.QuestNotesClient.SendMessage(message, false);
                }
                else
                {
                    MasterUtility.AddLog("キャラクターが見つかりません。", CommandLogType.Error);
                }
            }
            // Completes the task for the success path and for the not-found path, as well as for
            // roles outside notify.
            TaskSource.TrySetResult(true);
        }
    }
}

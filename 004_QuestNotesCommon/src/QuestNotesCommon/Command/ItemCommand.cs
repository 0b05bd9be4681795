/*
 * Changes a character's held items. The command stores the operation type, target character and
 * item. The consumer runs on the dispatcher, checks both values and sends an ItemMessage through
 * the QuestNotes client. Every path completes TaskSource with true, so an unknown character or an
 * empty item ID is logged but does not stop the event. Nothing is sent when the invoker is not in
 * the notify role.
 */
using System;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Dependency;

namespace QuestNotesCommon.Command
{
    using Validation = QuestNotesCommon.Attribute.Validation;
    [Shared]
    [Category("キャラクター")]
    [Header("アイテムの操作")]
    [Description("所持アイテムを変更します。")]
    [RequiredAPI]
    public class ItemCommand : CommandBase
    {
        public bool IsLocal { get; set; }

        [Description("アイテム操作の種類を選択します。。")]
        [Header("タイプ")]
        public ItemMessageType Type { get; set; }
        

        [CommandControlMember(CommandControlMemberType.None)]
        [Description("所持アイテムを操作するキャラクターのIDを指定します。")]
        [Header("キャラクターID")]
        [Validation.Required]
        public VariableProperty<string> TargetCharacterId { get; set; }

        [Header("アイテム")]
        [Validation.Required]
        [CommandControlMember(CommandControlMemberType.None)]
        [Description("操作するアイテムを選択します。")]
        public VariableProperty<string> ItemId { get; set; }

        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                // This is OwnWithQuest, where the other commands here use None.
                return CommandInvokeType.OwnWithQuest;
            }
        }

        public ItemCommand()
        { 
            ItemId = "";
            // New commands default to getting an item.
            Type = ItemMessageType.Get;
            TargetCharacterId = "";
            IsLocal = true;
        }

        public override string ToString()
        {
            // Falls back to the raw ItemId text when CharacterItemContainer has no matching item,
            // so the summary still shows something for unknown items.
            var text = (string)ItemId;
            var item = DataContainerManager.CharacterItemContainer.Get((string)ItemId);
            if (item != null)
            {
                text = ((IDetailData)item).Name;
            }
            return string.Format("[{0}] 操作：{1} アイテムID:{2}", Name, LabelAttribute.GetText(Type, null), text.RemoveIf(30));
        }
    }

    [ConsumerType(typeof(ItemCommand))]
    public class ItemCommandConsumer : CommandConsumerBase<ItemCommand>
    {
        public override System.Threading.Tasks.Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);

            return TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                var targetCharacterId = Command.TargetCharacterId.GetActualValue(eventInvoker);
                var targetCharacter = DataContainerManager.CharacterContainer.Get(targetCharacterId);
                // The character must exist in CharacterContainer. It is used only for this check,
                // since the message carries the resolved ID rather than the object.
                if (targetCharacter == null)
                {
                    MasterUtility.AddLog("キャラクターが見つかりません。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }

                var characterItemId = Command.ItemId.GetActualValue(eventInvoker);

                // Only emptiness is checked here; the item ID is not looked up before sending.
                if (string.IsNullOrEmpty(characterItemId))
                {
                    MasterUtility.AddLog("アイテムIDが正しくありません。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }

                SendItemMessage(characterItemId, targetCharacterId);
            }

            // This line is reached both after a message is sent and when the invoker is not in the
            // notify role.
            TaskSource.TrySetResult(true);
        }

        /// <summary>
        /// Command.Type is copied as is, so the message itself says which ItemMessageType operation
        /// to apply.
        /// </summary>
        private void SendItemMessage(string characterItemId, string targetCharacterId)
        {
            var itemMessage = new ItemMessage();
            itemMessage.ItemMessageType = Command.Type;
            itemMessage.CharacterItemId = characterItemId;
            itemMessage.TargetCharacterId = targetCharacterId;
            UserDataManager.QuestNotesClient.SendMessage(itemMessage);
        }
    }
}

/*
 * Defines a command that equips a given item, or an empty ID, on one body position of a character,
 * and its consumer. Prepare resolves the item ID and loads the item asynchronously. It stores both
 * in consumer fields on the dispatcher, and Run later reads those fields, so Prepare must finish
 * before Run. In the notify role, Run checks that the character exists and, outside a quest, that
 * it is an original character that is not a party member. It then validates the item against the
 * position and calls UpdateEquip. Every path completes the task with true, and failures are only
 * logged.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [RequiredAPI]
    [Shared]
    [Category("キャラクター")]
    [Description("装備を変更させます。")]
    [Header("装備の変更")]
    public class CharacterEquipCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.OwnWithQuest; }
        }

        [Description("対象キャラクターのIDを指定します。")]
        [Required]
        [Header("対象ID")]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        public VariableProperty<string> TargetCharacterId { get; set; }

        [Header("部位")]
        [Description("変更する装備の部位を選択します。")]
        public EquipPositions Position { get; set; }

        [Description("変更後の装備のIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        [Header("アイテムID")]
        public VariableProperty<string> CharacterItemId { get; set; }

        public CharacterEquipCommand()
        {
            TargetCharacterId = "";
            Position = EquipPositions.Right;
            CharacterItemId = "";
        }

        public override string ToString()
        {
            // Falls back to the raw ID when no item is found. The property is cast directly, not
            // resolved against an invoker, so a variable-backed ID may not resolve to an item name
            // here.
            string itemName = (string)CharacterItemId;
            CharacterItem item = DataContainerManager.CharacterItemContainer.Get((string)CharacterItemId);
            if (item != null)
            {
                itemName = ((IDetailData)item).Name;
            }
            return string.Format("[{0}] キャラクター：{1} 部位：{2} アイテム：{3}", Name,
                TargetCharacterId, LabelAttribute.GetText(Position), itemName.RemoveIf(30));
        }
    }

    [ConsumerType(typeof(CharacterEquipCommand))]
    public class CharacterEquipCommandConsumer : CommandConsumerBase<CharacterEquipCommand>
    {
        /// <summary>
        /// Written by Prepare and read by Run, which carries the resolved ID and the loaded item
        /// across the two calls.
        /// </summary>
        private string _replacedItemId;
        private CharacterItem _characterItem;

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return TaskSource.Task;
        }

        public override Task Prepare(EventInvoker invoker)
        {
            // Resolved once, here, so Run uses the value from preparation time rather than
            // resolving it again.
            _replacedItemId = Command .CharacterItemId.GetActualValue(invoker);
            // The continuation assigns _characterItem on the dispatcher, the same context Run is
            // queued on.
            return DataContainerManager.CharacterItemContainer.GetOrLoadAsync(_replacedItemId).ContinueWithOnDispatcher(
                p => { _characterItem = p.Result; });
        }

        private bool IsValidItem(string characterItemId, CharacterItem characterItem)
        {
            // An empty ID skips every check and counts as valid, so UpdateEquip receives whatever
            // item Prepare stored for that empty ID.
            if (string.IsNullOrEmpty(characterItemId)) return true;
            if (characterItem == null)
            {
                MasterUtility .AddLog("アイテムが見つかりません。",CommandLogType.Error);
                return false;
            }
            // The item must allow the chosen position; for example, an item that cannot go on
            // Right fails here with the default Position.
            if (!characterItem.CanEquip(Command.Position))
            {
                MasterUtility .AddLog("指定した位置には装備できないアイテムです。",CommandLogType.Error);
                return false;
            }
            return true;
        }

        private void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                string targetId = Command .TargetCharacterId.GetActualValue(eventInvoker);
                var targetCharacter = DataContainerManager.CharacterContainer.Get(targetId);
                if (targetCharacter != null)
                {
                    // Outside a quest, the edit is allowed only when the target is original and
                    // not a party member. Any other combination is logged and ends the command
                    // without changing equipment.
                    if (!UserDataManager.IsInQuest())
                    {
                        if (!targetCharacter.IsOriginal || targetCharacter.IsPartyMember)
                        {
                            MasterUtility .AddLog("クエスト中以外はプレイヤーキャラクター以外の装備は変更できません。",CommandLogType.Error);
                            TaskSource.TrySetResult(true);
                            return;
                        }

                    }
                }
                else
                {
                    MasterUtility .AddLog("キャラクターが見つかりません。",CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }
                // An invalid item only skips the update; the task is still completed below with
                // true.
                if (IsValidItem(_replacedItemId, _characterItem))
                {
                    targetCharacter.Equip.UpdateEquip(Command.Position, _characterItem);
                }
            }
            TaskSource.TrySetResult(true);
        }
    }
}

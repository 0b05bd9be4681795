/*
 * Runs a message command at play time. Prepare picks the character the message belongs to, and
 * ShowMessage filters options by their triggers and either opens the viewer or just writes the
 * text to the log. The viewer then calls GoNext or InvokeSelection when the player proceeds. When
 * the invoker requires progress to be notified, those calls send a go-next message, and CallNext
 * handles incoming progress by storing the sender's input and moving on; otherwise input is stored
 * and TaskSource completed directly. InvokeAsBackground resolves the command without a viewer by
 * taking the last selectable option.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Target;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// T is constrained to MessageCommandBase so Command exposes the message settings directly;
    /// subclasses supply the viewer, the message text and the thumbnail.
    /// </summary>
    public abstract class MessageCommandConsumer<T> : ParentCommandConsumerBase<T>, IMessageCommandConsumer
        where T : MessageCommandBase
    {
        protected abstract void ShowViewer();
        public abstract string GetContenxt();
        public abstract string GetThumbnail();

        /// <summary>
        /// 操作対象となっているキャラクターを取得します。
        /// </summary>
        public Character OperateCharacter { get; set; }

        /// <summary>
        /// SetSelectableOption stores a deferred LINQ query here, so each Count() or
        /// LastOrDefault() evaluates the triggers again against the Invoker at that moment.
        /// </summary>
        public IEnumerable<Option> SelectableOptions { get; set; }

        /// <summary>
        /// メッセージコマンドオブジェクトを取得します。
        /// </summary>
        public MessageCommandBase MessageCommand
        {
            // The same object as Command, seen through the base type.
            get { return (MessageCommandBase)Command; }
        }

        /// <summary>
        /// Defaults to the locally operated character, then switches to ServiceNotifierCharacterId
        /// when that resolves to a non-empty ID for this invoker. OperateCharacter may end up null,
        /// which makes CanShowViewer refuse and log an error.
        /// </summary>
        public override Task Prepare(EventInvoker invoker)
        {
            string characterId = UserDataManager.OperateContext.GetCharacter().Id;

            string replacedId = Command.ServiceNotifierCharacterId.GetActualValue(invoker);
            if (!string.IsNullOrEmpty(replacedId)) { characterId = replacedId; }

            OperateCharacter = DataContainerManager.CharacterContainer.Get(characterId);
            return TaskUtility.True;
        }

        /// <summary>
        /// 選択可能なキャラクターを取得します。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Character> GetSelectableCharacters()
        {
            // Evaluates the TargetSelector from the local operating character's point of view,
            // passing the current Invoker, and maps each resulting ID to its character.
            var paramter = new TargetContext(UserDataManager.OperateContext.GetCharacter())
            {
                Invoker = Invoker
            };
            var target = Command.TargetSelector.GetTargetResult(paramter);
            return target.TargetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p));
        }

        private void SetSelectableOption()
        {
            var context = new TriggerContext()
            {
                Invoker = Invoker
            };

            // An option with no Trigger is always offered; otherwise it is offered only if its
            // trigger fires in a context built from the current Invoker.
            SelectableOptions = MessageCommand.Options.Where(p => p.Trigger == null || p.Trigger.IsTriggered(context));
        }

        /// <summary>
        /// With a viewer, TaskSource stays pending until the player's action completes it; without
        /// one, the message text goes straight to the log and the command completes at once.
        /// </summary>
        protected void ShowMessage(EventInvoker eventInvoker)
        { 
            // Options must be filtered first because CanShowViewer counts them.
            SetSelectableOption();
            if (CanShowViewer())
            {
                ShowViewer();
                return;
            }
            else
            {
                var content = GetContenxt();
                UserDataManager.MainView.LogView.AddMessage(content);
                TaskSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// A viewer is needed unless the event is being skipped and nothing is asked of the player.
        /// Example: in Skip mode with InputDataType None and no selectable options it returns false
        /// and the text is only logged; the same message with one selectable option still opens the
        /// viewer.
        /// </summary>
        private bool CanShowViewer()
        {
            // With no resolved character, or when the invoker says that character cannot be
            // operated, the viewer is not shown and an error is logged instead.
            if (OperateCharacter == null || Invoker.IsOperatableStopped(OperateCharacter.Id))
            {
                MasterUtility.AddLog("操作キャラクターを自分以外のプレイヤーキャラクターへ指定できるのは全員イベントのみです。", CommandLogType.Error);
                return false;
            }

            return UserDataManager.EventManager.EventProcessMode != EventProcessMode.Skip ||
                Command.InputDataType != InputDataType.None ||
                SelectableOptions.Count() != 0;
        }

        [System.Xml.Serialization.XmlIgnore]
        public IMessageViewer Viewer { get; set; }

        /// <summary>
        /// Logs the input under the given character's name, then writes it to TargetVariableId only
        /// for input types that carry a value: Selection is logged but not stored, and None is
        /// neither logged nor stored.
        /// </summary>
        private void SetInputVariable(string value, string characterId)
        {
            AddMessageLog(Command.InputDataType, value, characterId);

            if (!string.IsNullOrEmpty(Command.TargetVariableId) && IsInputType())
            {
                // The variable ID goes through GetActualId with the Invoker before SetAndSave.
                UserDataManager.VariableManager.SetAndSave(Command.TargetVariableId.GetActualId(Invoker), value, Invoker);
            }
        }

        private bool IsInputType()
        {
            return Command.InputDataType == InputDataType.NumberOnly ||
                Command.InputDataType == InputDataType.Text ||
                Command.InputDataType == InputDataType.Item ||
                Command.InputDataType == InputDataType.Skill ||
                Command.InputDataType == InputDataType.Character;
        }

        /// <summary>
        /// Called when the player proceeds in the viewer and does nothing without an Invoker. In
        /// notify mode the input is sent onward, and only a message without input completes here;
        /// otherwise the input is stored under the local character and the command completes.
        /// </summary>
        public void GoNext()
        {
            if (Invoker != null)
            {
                if (Invoker.IsRequireProgressNotify(true))
                {
                    SendGoNextMessage(Viewer.GetInputValue());
                    if (Command.InputDataType == InputDataType.None)
                    {
                        TaskSource.TrySetResult(true);
                    }
                }
                else
                {
                    SetInputVariable(Viewer.GetInputValue(), UserDataManager.OperateContext.GetCharacter().Id);
                    TaskSource.TrySetResult(true);
                }
            }
        }



        /// <summary>
        /// Runs the chosen option's event directly, or in notify mode sends its event ID as the
        /// progress value instead.
        /// </summary>
        public void InvokeSelection(string eventId)
        {
            if (Invoker.IsRequireProgressNotify(true))
            {
                SendGoNextMessage(eventId);
            }
            else
            {
                InvokeEvent(eventId);
            }
        }

        /// <summary>
        /// Resolves the command without showing anything: the last option whose trigger currently
        /// fires decides the outcome. Example: options A (no trigger) and B (trigger false) give A,
        /// and A's event runs if it has an EventId; with no eligible option, or one without an
        /// EventId, the command simply completes.
        /// </summary>
        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            Invoker = eventInvoker;
            SetSelectableOption();
            var lastOption = SelectableOptions.LastOrDefault();
            if (lastOption != null)
            {
                if (!string.IsNullOrEmpty(lastOption.EventId))
                {
                    InvokeEvent(lastOption.EventId);
                }
                else
                {
                    TaskSource.TrySetResult(true);
                }
            }
            else
            {
                TaskSource.TrySetResult(true);
            };

            return TaskSource.Task;

        }

        /// <summary>
        /// Lets the open viewer redraw with its current text when the process mode changes, and
        /// ends a plain message at once in Skip mode, matching the rule in CanShowViewer.
        /// </summary>
        public override void OnChangedProcessMode()
        {
            if (Viewer != null)
            {
                Viewer.OnChangedProcessMode(Viewer.GetCurrentText());
                if (MessageCommand.InputDataType == InputDataType.None
                   && SelectableOptions.Count() == 0
                   && UserDataManager.EventManager.EventProcessMode == EventProcessMode.Skip)
                {
                    TaskSource.TrySetResult(true);
                }
            }
        }

        /// <summary>
        /// The viewer is broken only if it is still bound to this consumer, so another message that
        /// now uses it is left alone.
        /// </summary>
        public override void Break()
        {
            base.Break();
            if (Viewer != null && Viewer.MessageCommandConsumer == this)
            {
                Viewer.Break();
            }
        }

        /// <summary>
        /// Writes a player-facing line describing what the given character entered; an empty value
        /// logs that nothing was entered. Skill and Item names are loaded asynchronously, so their
        /// lines can appear after later log entries.
        /// </summary>
        private void AddMessageLog(InputDataType type, string value, string characterId)
        {
            if (type == InputDataType.None)
            {
                return;
            }

            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (string.IsNullOrEmpty(value))
            {
                UserDataManager.MainView.LogView.AddMessage(string.Format("{0}は何も入力しませんでした。", character.Name));
                return;
            }

            if (type == InputDataType.Selection)
            {
                // Finds the option whose EventId equals the submitted value, to log its displayed
                // text.
                var selected = Command.Options.Where(p => p.EventId == value).FirstOrDefault();
                var message = string.Format("{0}が[{1}]を選択しました", character.Name, selected.Text.GetActualValue(Invoker));
                UserDataManager.MainView.LogView.AddMessage(message);
            }
            if ((type == InputDataType.NumberOnly || type == InputDataType.Text))
            {
                var message = string.Format("{0}が[{1}]を入力しました", character.Name, value);
                UserDataManager.MainView.LogView.AddMessage(message);
                return;
            }
            else if (type == InputDataType.Character)
            {
                // A Character input value is an ID; if no such character is found, nothing is
                // logged.
                var inputCharacter = DataContainerManager.CharacterContainer.Get(value);
                if (inputCharacter != null)
                {
                    var message = string.Format("{0}が[{1}]を選択しました", character.Name, inputCharacter.Name);
                    UserDataManager.MainView.LogView.AddMessage(message);
                    return;
                }
            }
            else if (type == InputDataType.Skill)
            {
                DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(value).ContinueWithOnDispatcher(p =>
                {
                    var message = string.Format("{0}が[{1}]を入力しました", character.Name, p.Result.Name);
                    UserDataManager.MainView.LogView.AddMessage(message);
                    return;
                });
            }
            else if (type == InputDataType.Item)
            {
                DataContainerManager.CharacterItemContainer.GetOrLoadAsync(value).ContinueWithOnDispatcher(p =>
                {
                    var message = string.Format("{0}が[{1}]を入力しました", character.Name, p.Result.Name);
                    UserDataManager.MainView.LogView.AddMessage(message);
                });
            }
        }

        /// <summary>
        /// Handles a progress notification for this command. Progress from the local character on a
        /// message without input is ignored, and so is any progress when no viewer is open.
        /// Otherwise the viewer is closed, the sender's input is logged and stored, and a Selection
        /// runs the event named by the value while any other type completes the command.
        /// </summary>
        public override void CallNext(EventProgress progress)
        {
            if (progress.FromCharacterId == UserDataManager.Character.Id && Command.InputDataType == InputDataType.None)
            {
                return;
            }
            if (Viewer != null)
            {
                Viewer.Break();
                SetInputVariable(progress.Value, progress.FromCharacterId);
                if (Command.InputDataType == InputDataType.Selection)
                {
                    InvokeEvent(progress.Value);
                }
                else
                {
                    TaskSource.TrySetResult(true);
                }
            }
            else
            {
                return;
            }
        }

    }
}

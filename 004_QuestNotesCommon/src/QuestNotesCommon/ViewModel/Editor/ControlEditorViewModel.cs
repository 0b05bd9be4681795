/*
 * Adds, replaces and removes controls in the board's control list held by
 * UserDataManager.BoardData, and keeps the board autocomplete entries in step with that list. It
 * also builds event data that tells board listeners to remove or create controls, and broadcasts
 * it. AddControl first deletes the control named by beforeControlId and then appends the new one,
 * so a replaced control moves to the end of the list. ReplaceControl instead puts the new command
 * in the old one's place. InvokeCreateEvent sends the old control's removal and the new control's
 * creation in a single event, with the removal first.
 */
using System.Linq;
using QuestNotesCommon.Command;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Editor.AutoComplete;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;


namespace QuestNotesCommon.ViewModel.Editor
{
    public class ControlEditorViewModel
    {

        /// <summary>
        /// 指定したコントロールを削除するボタンコントロールを生成して返す
        /// </summary>
        public ButtonControlCommand CreateRemoveButtonCommand(string controlId)
        {
            // The remove command carries only the target id and the Remove type, which is what
            // listeners use to find the control to drop.
            return new ButtonControlCommand
            {
                TargetId = controlId,
                Type = ControlCommandBase.ControlCommandType.Remove
            };
        }

        /// <summary>
        /// コントロールを差し替える
        /// </summary>
        public void ReplaceControl(ControlCommandBase oldCommand, ControlCommandBase newCommand)
        {
            // If the old command is not in the list, nothing happens and the new command is not
            // added either.
            if (UserDataManager.BoardData.ControlList.Contains(oldCommand))
            {
                // The new command is inserted before the old one is removed, so it takes over the
                // old one's position; removing first would lose that position.
                UserDataManager.BoardData.ControlList.InsertBefore(oldCommand, newCommand);
                UserDataManager.BoardData.ControlList.Remove(oldCommand);
            }
        }


        /// <summary>
        /// 編集画面のコントロールを追加
        /// </summary>
        /// <param name="beforeControlId">直前に表示していたコントロール</param>
        public void AddControl(ControlCommandBase command, string beforeControlId)
        {
            // コントロールが多すぎる場合は、何もしない。
            if (UserDataManager.BoardData.ControlList.Count > 100)
            {
                UserDataManager.MainView.LogView.AddMessage("100個以上のコントロールを配置できません。");
                return;
            }

            // When the new control reuses the id being replaced, the duplicate check is skipped.
            // Otherwise any existing control with the same TargetId causes the add to be refused.
            if (command.TargetId != beforeControlId)
            {
                if (UserDataManager.BoardData.ControlList.Where(p => p.TargetId == command.TargetId).Any())
                {
                    UserDataManager.MainView.LogView.AddMessage("同一のIDのコントロールが含まれています。");
                    return;
                }
            }

            // 差し替え時は、特別処理
            DeleteControl(beforeControlId);
            // This runs after DeleteControl has removed the old control and its autocomplete
            // entry, so autocomplete never holds both. The new command is then appended at the
            // end.
            AutoCompleteManager.Update(null, command, AutoCompleteType.Board);
            UserDataManager.BoardData.ControlList.Add(command);
        }

        /// <summary>
        /// 編集画面のコントロールを削除
        /// </summary>
        public void DeleteControl(string controlId)
        {
            // A null or empty id means there is nothing to delete. This lets AddControl pass an
            // empty beforeControlId for a plain add.
            if (string.IsNullOrEmpty(controlId))
            {
                return;
            }

            // Only the first control with this id is removed, together with its board autocomplete
            // entry.
            var command = UserDataManager.BoardData.ControlList.Where(p => p.TargetId == controlId).FirstOrDefault();
            if (command != null)
            {
                AutoCompleteManager.Delete(Attribute.CommandControlMemberType.Control, controlId, AutoCompleteType.Board);
                UserDataManager.BoardData.ControlList.Remove(command);
            }
        }

        /// <summary>
        /// 指定コントロールに削除イベントを発行
        /// </summary>
        public void InvokeRemoveEvent(string controlId)
        {
            var removeCommand = CreateRemoveButtonCommand(controlId);

            // 指定コントロールをクリックイベントを発行
            var data = new EventData { CommandList = { removeCommand } };
            // The broadcast event contains only the remove command for this id.
            EventUtility.BroadcastEvent(data, EventInvokerType.Board);
        }

        /// <summary>
        /// 指定コントロールを作成イベントを発行
        /// </summary>
        public void InvokeCreateEvent(ControlCommandBase command, string beforeControlId)
        {
            // 差し替えの場合は枠を消してから
            var eventData = new EventData();
            // With no beforeControlId, the event holds just the new command. Otherwise the remove
            // command goes first so listeners clear the old control before creating the new one.
            if (!string.IsNullOrEmpty(beforeControlId))
            {
                eventData.CommandList.Add(CreateRemoveButtonCommand(beforeControlId));
            }

            // 作成したコントロールをクリックイベントを発行
            eventData.CommandList.Add(command);
            EventUtility.BroadcastEvent(eventData, EventInvokerType.Board);
        }
    }
}

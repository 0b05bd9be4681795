/*
 * Saves the log view that matches the broadcast type and the target to, and returns quietly when
 * the main view has no such view.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.View;
namespace QuestNotesCommon.Command.ScriptCommand
{
    [Description("メッセージのログを保存する")]
    [Tutorial(Enums.TutorialType.ChatScriptSaveLog)]
    public class SaveLogScriptCommand : ScriptCommandBase
    {
        public override void Invoke(string text, BroadcastType type, string to = null)
        {
            ILogView logView = UserDataManager.MainView.GetLogView(type, to);

            if (logView == null)
            {
                return;
            }

            logView.Save();
        }

        /// <summary>
        /// No Command constant exists in this class, so "/save" is written as a literal.
        /// </summary>
        public override string ToString()
        {
            return "/save";
        }
    }
}

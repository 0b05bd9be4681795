/*
 * Lists every chat command in the local log, one line per command, built from its command string
 * and its Description attribute text. The command is usable only on the board channel.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Command.ScriptCommand
{
    [Description("コマンド一覧を表示する")]
    [Tutorial(TutorialType.ChatScriptHelp)]
    public class HelpScriptCommand : ScriptCommandBase
    {
        public const string Command = "/help";

        public override string ToString()
        {
            return Command;
        }

        public override bool CanUse(Message.BroadcastType type)
        {
            return type == Message.BroadcastType.Board;
        }

        public override void Invoke(string text, Message.BroadcastType type, string to = null)
        {
            // The typed text is ignored; each entry is formatted as "<ToString()> <description>",
            // e.g. "/dice" followed by its description.
            foreach (var item in Utility.ChatCommandUtility.GetChatCommandList())
            {
                string wholeMessage = string.Format("{0} {1}", item.ToString(), DescriptionAttribute.GetText(item));
                UserDataManager.MainView.LogView.AddMessage(wholeMessage);
            }
        }
    }
}

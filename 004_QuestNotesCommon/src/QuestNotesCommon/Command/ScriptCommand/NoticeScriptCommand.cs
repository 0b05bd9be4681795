/*
 * Sends text as narration. It builds a ChatMessage of type Notice on the caller's broadcast type
 * and sends it either to one character or through the client.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Message;
using QuestNotesCommon.Manager;
namespace QuestNotesCommon.Command.ScriptCommand
{
    [Description("地の文としてメッセージを送る")]
    [Tutorial(Enums.TutorialType.ChatScriptNotice)]
    public class NoticeScriptCommand : ScriptCommandBase, IPublicChatScriptCommand
    {
        public const string Command = "/notice";

        public override bool IsPublicRestricted
        {
            get
            {
                return true;
            }
        }

        public override string ToString()
        {
            return Command;
        }

        public override void Invoke(string text, BroadcastType type, string to = null)
        {
            // Empty or null text only prompts the user locally, and no message is built.
            if (String.IsNullOrEmpty(text))
            {
                UserDataManager.MainView.LogView.AddMessage("テキストを入力してください");
                return;
            }

            var message = new ChatMessage();
            message.ChatMessageType = ChatMessageType.Notice;
            message.BroadcastType = type;
            message.Content = text;

            // A non-empty to selects a private send addressed by character id, and the command
            // returns before the general send.
            if (!String.IsNullOrEmpty(to))
            {
                ChatCommandUtility.SendPrivateChatMessageByCharacterId(message, to);
                return;
            }

            UserDataManager.QuestNotesClient.SendMessage(message, true);

        }
    }
}

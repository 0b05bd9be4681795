/*
 * Sends text to party members and is usable only from the board channel. After an empty-text check
 * and a count of logged-in characters, every non-empty text is broadcast as a Party-type
 * ChatMessage.
 */
using System;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Attribute;
using System.Linq;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Command.ScriptCommand
{
    [Tutorial(Enums.TutorialType.ChatScriptParty)]
    [Description("パーティー参加者にメッセージを送る")]
    public class PartyScriptCommand : ScriptCommandBase, IChatScriptCommand
    {
        public const string Command = "/party";

        public override string ToString()
        {
            return Command;
        }

        public override bool CanUse(BroadcastType type)
        {
            return type == BroadcastType.Board;
        }

        public override void Invoke(string text, BroadcastType type, string to = null)
        {
            if (String.IsNullOrEmpty(text))
            {
                UserDataManager.MainView.LogView.AddMessage("テキストを入力してください");
                return;
            }

            var partyCharacters = UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.IsLogin);

            // A count of one means only one logged-in character is in the list; the warning is
            // logged, but the message is still sent.
            if (partyCharacters.Count() == 1)
            {
                UserDataManager.MainView.LogView.AddMessage("他にログインしているパーティーキャラクターがいません。");
            }

            var message = new ChatMessage();
            message.ChatMessageType = ChatMessageType.Party;
            // BroadcastType is fixed to Party whatever type was passed in, and to is ignored.
            message.BroadcastType = BroadcastType.Party;
            message.Content = text;

            UserDataManager.QuestNotesClient.SendMessage(message, true);
        }
    }
}

/*
 * Turns chat text into a dice roll and broadcasts it. Invoke first normalises a bare number, then
 * has DiceUtility.RollByText build the DiceRoll. It wraps the roll and the text in a
 * DiceChatMessage, which goes either to one character or out through the client.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Message;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Command.ScriptCommand
{
    [Description("ダイスを振った結果を表示する")]
    [Tutorial(Enums.TutorialType.ChatScriptDice)]
    public class DiceScriptCommand : ScriptCommandBase, IPublicChatScriptCommand
    {
        public const string Command = "/dice";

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
            int number = 0;

            // A bare count such as "3" becomes "3d" before parsing; the parsed number itself is
            // not used afterwards.
            if (int.TryParse(text, out number))
            {
                text += "d";
            }


            DiceRoll roll = DiceUtility.RollByText(text);


            // Text that cannot be parsed yields null, so only the local usage hint is shown and
            // nothing is sent.
            if (roll == null)
            {
                string message = "[数字（ダイスの数）]、または[数字（ダイスの数）d数字（ダイスの面数）]"
                                 + "と入力してください。[+/-数字]で補正、[>/<数字]で判定を追加することもできます。";
                UserDataManager.MainView.LogView.AddMessage(message);
                return;
            }

            DiceChatMessage message1 = new DiceChatMessage();

            message1.BroadcastType = type;
            message1.DiceRoll = roll;
            // The text sent is the normalised one, e.g. "3d" rather than the typed "3".
            message1.Text = text;

            if (!string.IsNullOrEmpty(to))
            {
                ChatCommandUtility.SendPrivateChatMessageByCharacterId(message1, to);
                return;
            }

            UserDataManager.QuestNotesClient.SendMessage(message1, true);
        }
    }
}

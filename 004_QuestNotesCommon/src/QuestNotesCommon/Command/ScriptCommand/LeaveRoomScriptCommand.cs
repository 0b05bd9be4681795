/*
 * Makes the player character leave its current room from chat; the command is available only on
 * the room channel.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command.ScriptCommand
{
    [Description("ルームから離脱する。")]
    [Tutorial(Enums.TutorialType.ChatScriptLeave)]
    public class LeaveRoomScriptCommand : ScriptCommandBase
    {
        public const string Command = "/leave";

        public override string ToString()
        {
            return Command;
        }

        public override bool CanUse(BroadcastType type)
        {
            return type == BroadcastType.Room;
        }

        public override void Invoke(string text, BroadcastType type, string to = null)
        {
            Room room = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;

            // With no room the command does nothing and logs nothing.
            if (room != null)
            {
                // The confirmation is written to the local log first, and only then is
                // room.Leave() called on the Room instance read above.
                string message = "ルームから離脱しました。";
                UserDataManager.MainView.LogView.AddMessage(message);
                room.Leave();
            }
        }
    }
}

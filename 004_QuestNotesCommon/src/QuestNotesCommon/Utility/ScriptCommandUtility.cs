/*
 * Holds the chat command list and sends private chat messages to a character found by id or by
 * name. Both lookups try the original characters attending the current scene first and then the
 * player's friends. The shared sender refuses a missing target and the user's own character,
 * stamps the target id on the message and reports the server's reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Command.ScriptCommand;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;


namespace QuestNotesCommon.Utility
{
    public static class ChatCommandUtility
    {
        static List<IScriptCommand> _commands;

        public static List<IScriptCommand> GetChatCommandList()
        {
            // The list is built once, on the first call, and then cached. Every caller gets the
            // same list instance, so changes made to it are shared.
            if (_commands == null)
            {
                _commands = new List<IScriptCommand>();
                _commands.Add(new HelpScriptCommand());
                _commands.Add(new PartyScriptCommand());
                _commands.Add(new NoticeScriptCommand());
                _commands.Add(new DiceScriptCommand());
                _commands.Add(new LeaveRoomScriptCommand());
            }
            return _commands;
        }

        public static void SendPrivateChatMessageByCharacterId<T>(T message, string characterId) where T : BroadcastMessageBase
        {
            //オリジナルキャラ
            var character = UserDataManager.Scene.GetAttendCharacters(true, true)
                .Where(p => (p.IsOriginal && (p.Id == characterId))).FirstOrDefault();

            //フレンドキャラ
            if (character == null)
                character = UserDataManager.Character.CharacterBase.PlayerCharacter.GetFriendCharacter(characterId);

            SnedPrivateChatMessage(message, character);

        }

        public static void SendPrivateChatMessageByName<T>(T message, string targetName) where T : BroadcastMessageBase
        {
            //オリジナルキャラ
            var character = UserDataManager.Scene.GetAttendCharacters(true, true)
                .Where(p => (p.IsOriginal && (p.Name == targetName))).FirstOrDefault();

            //フレンドキャラ
            if (character == null)
                character = UserDataManager.Character.CharacterBase.PlayerCharacter.GetFriendCharacterFromName(targetName);

            SnedPrivateChatMessage(message, character);

        }


        public static string GetTextWithFaceId(string faceId, string content)
        {
            // An empty faceId or "0" means no face. Otherwise faceId "3" with content "hi" gives
            // "[face:3]hi".
            if (String.IsNullOrEmpty(faceId) || faceId == "0")
                return content;
            return String.Format("[face:{0}]{1}", faceId, content);
        }

        static void SnedPrivateChatMessage<T>(T message, Character character) where T : BroadcastMessageBase
        {

            // Both lookups end here, so a null from the friend lookup is reported to the user in
            // the log view instead of being sent.
            if (character == null)
            {
                UserDataManager.MainView.LogView.AddMessage("フレンドか同一ボードに参加しているキャラクター以外には個別チャットは送れません。");
                return;
            }
            if (character.Id == UserDataManager.Character.Id)
            {
                //自分へのプライベートメッセージは送らない
                UserDataManager.MainView.LogView.AddMessage("自身に個別チャットは送れません。");
                return;
            }
            //送信することを通知
            message.Target = character.Id;
            UserDataManager.QuestNotesClient.SendReplyMessage<bool>(message, (isSended) =>
            {
                if (isSended)
                {
                    UserDataManager.QuestNotesClient.MessageController.InvokePrivateCallback(message);
                }
                else
                {
                    //対象キャラクターがログインしていない場合は、送信エラー
                    UserDataManager.MainView.LogView.AddMessage("指定したキャラクターはログインしていません。");
                }
            }, true);

        }
    }
}

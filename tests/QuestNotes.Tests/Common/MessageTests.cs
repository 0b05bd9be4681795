/*
 * Drives the client's messaging from both directions. A dice command typed into the board chat
 * must produce the right outgoing DiceChatMessage. A message invoked on the client's
 * MessageController must reach the consumer for its type.
 */
using System;
using System.Linq;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.ViewModel;
using Xunit;
using Character = QuestNotesCommon.Model.Entity.Character;

namespace QuestNotes.Tests.Common
{
    [Collection(nameof(GameHost))]
    public class MessageTests
    {
        private readonly Character _hero;

        public MessageTests()
        {
            _hero = GameHost.Start(seed: 3);
        }

        private static DiceChatMessage Chat(string command, string text)
        {
            var chat = new LogViewModel(BroadcastType.Board) { Target = command, Text = text };
            // Counting earlier dice messages lets Sent wait for exactly one more. LastOrDefault
            // gives null when none arrives within two seconds.
            var sent = GameHost.Server.Sent.OfType<DiceChatMessage>().Count();
            chat.SendMessage();
            return GameHost.Sent<DiceChatMessage>(sent + 1).LastOrDefault();
        }

        [Fact]
        public void TheDiceChatCommandSendsTheRollAsADiceChatMessage()
        {
            var random = new Random(3);
            // Start(seed: 3) seeded UserDataManager.Random with 3, so two draws of 1 to 6 from a
            // fresh Random(3) predict the roll.
            var expected = new[] { random.Next(1, 7), random.Next(1, 7) };

            var message = Chat("/dice", "2d6");

            Assert.Equal("2d6", message.Text);
            Assert.Equal(BroadcastType.Board, message.BroadcastType);
            Assert.Equal("hero", message.DiceRoll.CharacterId);
            Assert.Equal(expected, message.DiceRoll.Dices);

            // 数だけなら6面
            Assert.Equal(3, Chat("/dice", "3").DiceRoll.Dices.Count);

            // With the record emptied, a null from Chat means the invalid text "abc" sent nothing;
            // the usage text goes to the log instead.
            GameHost.Server.Sent.Clear();
            Assert.Null(Chat("/dice", "abc"));
            Assert.Contains(GameHost.View.Messages, p => p.StartsWith("[数字（ダイスの数）]"));
        }

        [Fact]
        public void AReceivedMessageGoesToTheConsumerRegisteredForItsType()
        {
            GameHost.Join("knight", AISideType.Player, new Location(1, 1));

            // These are invoked straight into the controller, not through the loopback.
            UserDataManager.QuestNotesClient.MessageController.Invoke(new MoneyMessage { TargetCharacterId = "hero", Value = -30 });
            UserDataManager.QuestNotesClient.MessageController.Invoke(new MoneyMessage { TargetCharacterId = "knight", Value = 40 });

            // Only the hero's loss is logged: 100 − 30 = 70. The knight's 40 is stored in
            // PlayerCharacterContainer without any log line.
            Assert.Equal(70, _hero.CharacterBase.PlayerCharacter.Money);
            Assert.Equal(new[] { "30ルド失った。" }, GameHost.View.Messages);
            Assert.Equal(40, DataContainerManager.PlayerCharacterContainer.Get("knight").Money);
        }
    }
}

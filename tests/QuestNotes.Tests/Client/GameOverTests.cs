using System;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility.DefaultFactory;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// Game over: the goblin quest's scene lost with every party member down, and where it takes the character.
    /// The scene's rounds are not played here (tactics): the party goes down by a knock-out, as an attack ends.
    /// </summary>
    public class GameOverTests
    {
        /// <summary>
        /// A new player accepts the goblin quest from the notice's search and walks to the den's goblin, who starts the scene
        /// </summary>
        internal static void MeetTheDenGoblin(ConsoleWebView.ConsoleWebView page, string name)
        {
            UserDataManager.ConfigData.IsEnableTutorial = false;
            var board = page.EnterBoardAsNewPlayer(name + Guid.NewGuid().ToString("N").Remove(6));
            var search = QuestTests.OpenQuestSearch(page);
            page.WaitForScript("bind" + search + ".CurrentScenarios", "ゴブリン退治");
            var quest = QuestTests.ShowQuest(page, search, 1);
            page.WaitForScript("bind" + quest, "ゴブリン退治");
            page.Call(quest + ".buttonAccept.OnClicked");
            QuestTests.ReadMessage(page, "巣に棲みついたゴブリン");
            // X,Y pairs: (2,4), (3,4), (4,4), then (5,4).
            QuestTests.Walk(page, board, new[] { 2, 4, 3, 4, 4, 4, 5, 4 });
            QuestTests.ReadMessage(page, "ゴブリンが襲いかかってきた！");
        }

        /// <summary>
        /// The game over window's return to the quest point, confirmed (its check box not checked). Returns the count of
        /// the scripts before the return
        /// </summary>
        internal static int ReturnToQuestPoint(ConsoleWebView.ConsoleWebView page)
        {
            var gameOver = page.ControlId("buttonReturnQuest", "buttonClose");
            page.Call(gameOver + ".buttonReturnQuest.OnClicked");
            var confirm = page.ControlId("divCheckbox", "buttonCancel");
            page.WaitForScript(confirm + "divMessage').text('");
            // Counted before OK, so the waits after the return see only its scripts.
            var count = page.Scripts.Count;
            page.Call(confirm + ".buttonOK.OnClicked");
            // The check box is answered as not checked.
            QuestTests.Answer(page, confirm + "checkbox').prop('checked')", "false");
            return count;
        }

        [Fact]
        public void APartyAllDownInTheGoblinsSceneIsGameOverAndReturnsToTheQuestPoint()
        {
            var page = ClientHost.Start();
            MeetTheDenGoblin(page, "Loser");

            // The only party member is knocked out, and the check runs as it does at the end of an
            // attack.
            UserDataManager.Character.AddCondition(DefaultConditionFactory.CreateKnockout());
            UserDataManager.ActionManager.SceneState.CheckGameState();
            page.WaitForScript("addSystemLog('クエストに失敗しました。'");
            var count = ReturnToQuestPoint(page);

            QuestTests.WaitAfter(page, count, "PhoneGapSharp.Binder.bind", "ゴブリンの巣");
            // The return places the character at the den's (6,4).
            QuestTests.WaitAfter(page, count, ".moveTo(", "{\\\"X\\\":6,\\\"Y\\\":4}");
            Assert.StartsWith("board:quest-goblin--den@", UserDataManager.Character.Board.Id);
            Assert.Equal("quest-goblin", UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId);
        }

        [Fact]
        public void ItIsGameOverOnlyWhenEveryPartyMemberIsKnockedOutOrOneIsInAComa()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("Fainter" + Guid.NewGuid().ToString("N").Remove(6));
            var state = UserDataManager.ActionManager.SceneState;
            var character = UserDataManager.Character;

            // The new player is the whole party, so its conditions alone decide.
            Assert.False(state.CheckGameOver());
            character.AddCondition(DefaultConditionFactory.CreateSleep());
            // Sleep alone is not game over.
            Assert.False(state.CheckGameOver());
            character.AddCondition(DefaultConditionFactory.CreateKnockout());
            Assert.True(state.CheckGameOver());
            page.WaitForScript("addSystemLog('パーティー全員が戦闘不能になりました・・・。'");
            character.DeleteCondition(DefaultConditionFactory.ConditionTypeKnockout);
            // With the knock-out removed only the sleep is left, which is not game over.
            Assert.False(state.CheckGameOver());
            // A coma is game over even with no knock-out.
            character.AddCondition(DefaultConditionFactory.CreateComa());
            Assert.True(state.CheckGameOver());
        }
    }
}

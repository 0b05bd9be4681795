using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class BoardTests
    {
        [Fact]
        public void ANewCharacterEntersTheHomePointsBoard()
        {
            var page = ClientHost.Start();
            var board = page.EnterBoardAsNewPlayer("Board" + System.Guid.NewGuid().ToString("N").Remove(6));

            Assert.NotEmpty(board);
            page.WaitForScript("_spanScenarioName').text('リーン')");
            Assert.EndsWith("board:lean--square", UserDataManager.Character.Board.Id);
            Assert.Empty(page.Errors);
        }
    

        [Fact]
        public void TwoPlayersOnTheSameBoardSeeEachOther()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("One" + System.Guid.NewGuid().ToString("N").Remove(6));
            using (var other = new ClientHost.SecondClient())
            {
                var name = "Two" + System.Guid.NewGuid().ToString("N").Remove(6);
                other.EnterBoardAsNewPlayer(name);
                page.WaitForScript(name);
            }
        }
    }
}

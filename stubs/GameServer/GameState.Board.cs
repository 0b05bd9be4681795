// Part of the game-server stand-in (see Program.cs): the music of the home point's boards, which the client asks
// its sound manager to play (BoardData.Sound) when it joins the board.
using System.Linq;

namespace GameServer
{
    public partial class GameState
    {
        public const string SquareMusicUrl = "https://www.game-host.example/sound/lean-square.mp3";

        public const string GateMusicUrl = "https://www.game-host.example/sound/lean-gate.mp3";

        private void AddBoardMusic()
        {
            var boards = ScenarioDataList[HomePointUrl].BoardDataList;
            boards.First(p => p.Id == "board:lean--square").Sound = SquareMusicUrl;
            boards.First(p => p.Id == "board:lean--gate").Sound = GateMusicUrl;
        }
    }
}

// Part of the game-server stand-in (see Program.cs): the shipped data of the party's own room: a board of the home point
// isolated by party (each party, or a player alone, has its own), where a character may level sync; the square's text
// control 宿屋 leads there and a door leads back.
using System.Linq;
using QuestNotesCommon.Command;
using QuestNotesCommon.Model.Board;

namespace GameServer
{
    public partial class GameState
    {
        private void AddInn()
        {
            var boards = ScenarioDataList[HomePointUrl].BoardDataList;
            var square = boards.First(p => p.Id == "board:lean--square");
            square.ControlList.Add(new TextControlCommand { TargetId = "lean-inn", Content = "宿屋", LocationX = (double?)20, LocationY = (double?)180, ClickEventId = "to-inn" });
            square.EventList.Add(CreateEvent("to-inn", "宿屋へ", new NavigateCommand { Destination = "board:lean--inn", LocationX = 4, LocationY = 4, IsAllowCancel = false }));
            var inn = CreateBoard("board:lean--inn", "宿屋の個室", new Location(4, 4), true);
            inn.TipObjectList.Add(CreateTipObject(0, 4, "to-square"));
            inn.EventList.Add(CreateEvent("to-square", "広場へ",
                new NavigateCommand { Destination = "board:lean--square", LocationX = 1, LocationY = 4, IsAllowCancel = false }));
            boards.Add(inn);
        }
    }
}

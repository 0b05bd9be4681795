// Part of the game-server stand-in (see Program.cs): the shipped data of the home point's square that opens the
// repository, the craft and the customize windows (WindowCommand), each a text control clicked on the square.
using System.Linq;
using QuestNotesCommon.Command;
using QuestNotesCommon.Enums;

namespace GameServer
{
    public partial class GameState
    {
        /// <summary>
        /// the square's warehouse 倉庫 (BufferOpen), workshop 工房 (CraftOpen) and tailor 仕立て屋 (CustomizeOpen)
        /// </summary>
        private void AddWorkshops()
        {
            var square = ScenarioDataList[HomePointUrl].BoardDataList.First(p => p.Id == "board:lean--square");
            var windows = new[] { WindowCommandType.BufferOpen, WindowCommandType.CraftOpen, WindowCommandType.CustomizeOpen };
            var names = new[] { "倉庫", "工房", "仕立て屋" };
            for (var i = 0; i < windows.Length; i++)
            {
                var id = "lean-" + windows[i];
                square.ControlList.Add(new TextControlCommand { TargetId = id, Content = names[i], LocationX = (double?)20, LocationY = (double?)(60 + 40 * i), ClickEventId = id });
                square.EventList.Add(CreateEvent(id, names[i], new WindowCommand { WindowCommandType = windows[i] }));
            }
        }
    }
}

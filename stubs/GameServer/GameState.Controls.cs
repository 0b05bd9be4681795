// Part of the game-server stand-in (see Program.cs): the shipped data of the home point's square for the scenario's
// control commands: a button control and an image control, each answering a press with its event.
using System.Linq;
using QuestNotesCommon.Command;
using QuestNotesCommon.Model.Event;

namespace GameServer
{
    public partial class GameState
    {
        /// <summary>
        /// the square's button 鐘を鳴らす (lean-bell, an event of the whole board: all there hear it) and image 噴水
        /// (lean-fountain), each clicked to run its message; the
        /// fountain's then asks for one of the character's items (an input of InputDataType.Item: MessageSelectorView)
        /// </summary>
        private void AddControls()
        {
            var square = ScenarioDataList[HomePointUrl].BoardDataList.First(p => p.Id == "board:lean--square");
            square.ControlList.Add(new ButtonControlCommand { TargetId = "lean-bell", Text = "鐘を鳴らす", LocationX = (double?)20, LocationY = (double?)180, ClickEventId = "bell" });
            var bell = CreateEvent("bell", "鐘", Message("カーン、カーン……広場に鐘の音が響いた。"));
            bell.InvokerType = EventInvokerType.Board;
            square.EventList.Add(bell);
            square.ControlList.Add(new ImageControlCommand { TargetId = "lean-fountain", ImageUrl = "Image/Board/fountain.png", LocationX = (double?)20, LocationY = (double?)220, ClickEventId = "fountain" });
            square.EventList.Add(CreateEvent("fountain", "噴水", Message("噴水の水が陽の光にきらめいている。"),
                new MessageCommand { Content = "噴水に投げ入れる品を選んでください。", InputDataType = InputDataType.Item }));
        }
    }
}

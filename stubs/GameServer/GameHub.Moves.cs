// Part of the game-server stand-in (see Program.cs): the steps that characters and board objects take on a board.
using QuestNotesCommon.Message;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub
    {
        /// <summary>
        /// a step (no request, no answer): kept as the place of the one that moved, and shown to the others on the board.
        /// The mover walks on by itself; its own step coming back would end its walk where the step ends.
        /// </summary>
        private object HandleMove(Character character, Board board, MoveMessage message)
        {
            var moved = message.TargetCharacterId == character.Id ? character : _state.GetObject(message.TargetCharacterId);
            if (moved != null)
            {
                moved.LocationX = message.X;
                moved.LocationY = message.Y;
            }
            if (board != null)
            {
                PushBoard(board, character.Id, message);
            }
            return null;
        }
    }
}

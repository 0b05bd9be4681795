// Part of the game-server stand-in (see Program.cs): the rounds of an active scene on a board.
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub
    {
        /// <summary>
        /// a round begins (round -1: the scene ends): the board keeps it, and each character and object on the board
        /// draws its initiative for the round with no AP spent yet. The others on the board are told with the round's
        /// data, and the sender gets the data as the reply (List&lt;RoundData&gt;).
        /// </summary>
        private object HandleRoundChange(Character character, Board board, RoundChangeMessage message)
        {
            board.Round = message.Round;
            var roundDatas = message.Round == -1 ? new List<RoundData>()
                : board.CharacterIds.Select(p => new RoundData { CharacterId = p, Initiative = Random.Shared.Next(1, 7) }).ToList();
            message.RoundDatas = roundDatas;
            PushBoard(board, character.Id, message);
            return roundDatas;
        }
    }
}

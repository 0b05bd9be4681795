// Part of the game-server stand-in (see Program.cs): quests. The state of the quest the character plays
// (QuestStateMessage: a quest cleared is told back to the party, a quest completed pays its reward) and the reviews of
// a quest (ReviewMessage: a review read back by the OData feed "Review", or a report of the quest). Also what the
// config sends of its user: the block list (BlockMessage) and a report of a character (ReportMessage).
using System;
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub
    {
        /// <summary>
        /// the progress of the character in the quest it plays (GetCharacterScenario named it active), or null
        /// </summary>
        private CharacterScenario GetPlayingScenario(Character character)
        {
            CharacterScenario characterScenario;
            var scenarioId = character.CharacterBase.PlayerCharacter.CurrentScenarioId;
            return scenarioId != null && _state.CharacterScenarios.TryGetValue(character.Id + "/" + scenarioId, out characterScenario) ? characterScenario : null;
        }

        /// <summary>
        /// Completed (the completion view's OK): the money and experience the client reckoned from the scenario go to
        /// the character, the first time only, and the quest can be played again; the answer is true unless no quest is
        /// played (SendReplyMessage&lt;bool&gt;). Any other state (the scenario's QuestStateCommand) is kept and told to
        /// the party, the sender too, which then shows it.
        /// </summary>
        private object HandleQuestState(Character character, Board board, QuestStateMessage message)
        {
            var characterScenario = GetPlayingScenario(character);
            if (message.State == QuestState.Completed)
            {
                if (characterScenario == null)
                {
                    return false;
                }
                if (!characterScenario.IsCompleted)
                {
                    character.CharacterBase.PlayerCharacter.Money += message.Money;
                    character.CharacterBase.GiveExperience(message.Experience);
                    // the main class's experience, which the client gives on clear (CharacterScenario.Clear)
                    character.CharacterBase.GetMainClass()?.GiveExperience();
                    characterScenario.IsCompleted = true;
                    characterScenario.ClearDate = DateTime.Now;
                    characterScenario.Scenario.ClearCount++;
                }
                characterScenario.IsFirstPlay = false;
                characterScenario.QuestState = QuestState.Completed;
                return true;
            }
            if (characterScenario != null)
            {
                characterScenario.QuestState = message.State;
            }
            message.FromCharacterId = character.Id;
            message.BoardId = board == null ? null : board.Id;
            foreach (var member in _state.Characters.Values.Where(p => p.Id == character.Id || (character.PartyId != null && p.PartyId == character.PartyId)))
            {
                Push(member.Id, message);
            }
            return null;
        }

        /// <summary>
        /// a review of a quest (rate 1..10), kept by the user and counted in the quest's rating; a negative rate is a
        /// report of the quest (its reason), kept with the reports
        /// </summary>
        private object HandleReview(Character character, ReviewMessage message)
        {
            var user = _state.Users[character.CharacterBase.PlayerCharacter.UserId];
            Scenario scenario;
            if (message.ScenarioId == null || !_state.Scenarios.TryGetValue(message.ScenarioId, out scenario))
            {
                return null;
            }
            if (message.Rate < 0)
            {
                _state.Reports.Add(string.Format("{0} {1}: {2}", scenario.Id, ReportReasonUtility.FromRate(message.Rate), message.Description));
                return null;
            }
            user.Review.Add(new Review
            {
                Id = Guid.NewGuid().ToString(),
                ScenarioId = scenario.Id,
                Date = DateTime.Now,
                Text = message.Description,
                UserId = user.Id,
                Name = user.Name,
                Rate = message.Rate,
            });
            scenario.TotalRate += message.Rate;
            scenario.RateCount++;
            return null;
        }

        /// <summary>
        /// the user's block list: a block added (answered with the block, as User.AddBlock reads it) or deleted by its id
        /// </summary>
        private object HandleBlock(Character character, BlockMessage message)
        {
            var user = _state.Users[character.CharacterBase.PlayerCharacter.UserId];
            if (message.BlockMessageType == BlockMessageType.Delete)
            {
                user.Block.Remove(user.Block.FirstOrDefault(p => p.Id == message.Target));
                return null;
            }
            var block = new Block { Id = Guid.NewGuid().ToString(), Target = message.Target, IsCharacter = message.BlockType == BlockType.Character, UserId = user.Id };
            user.Block.Add(block);
            return block;
        }

        /// <summary>
        /// a report of a character, kept with the reports (not told to anyone)
        /// </summary>
        private object HandleReport(Character character, ReportMessage message)
        {
            _state.Reports.Add(string.Format("{0} {1} {2}: {3}", character.Id, message.TargetCharacterId, message.UserReportReason, message.Text));
            return null;
        }
    }
}

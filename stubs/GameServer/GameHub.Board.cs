// Part of the game-server stand-in (see Program.cs): the hub's scenarios and boards, and the relay of messages
// between the characters that the run has logged in, with FromCharacterId and BoardId filled in.
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub
    {
        public JToken GetScenario(string id)
        {
            return Read(() => id != null && _state.Scenarios.ContainsKey(id) ? _state.Scenarios[id] : null);
        }

        public JToken GetScenarioFromUserId(IdentifyToken token, string userId)
        {
            return Read(() => _state.Scenarios.Values.Where(p => p.MasterId == userId).ToList());
        }

        /// <summary>
        /// the progress of the logged-in character in a scenario, begun on first request
        /// </summary>
        public JToken GetCharacterScenario(IdentifyToken token, string scenarioId, bool isActive)
        {
            return Read(() =>
            {
                var user = _state.GetUser(token);
                Scenario scenario;
                if (user == null || user.UsingCharacterId == null || scenarioId == null || !_state.Scenarios.TryGetValue(scenarioId, out scenario))
                {
                    return null;
                }
                var key = user.UsingCharacterId + "/" + scenarioId;
                CharacterScenario characterScenario;
                if (!_state.CharacterScenarios.TryGetValue(key, out characterScenario))
                {
                    characterScenario = new CharacterScenario
                    {
                        Id = Guid.NewGuid().ToString(),
                        OwnerId = user.UsingCharacterId,
                        CharacterId = user.UsingCharacterId,
                        ScenarioId = scenarioId,
                        Scenario = scenario,
                        StartDate = DateTime.Now,
                        IsFirstPlay = true,
                    };
                    _state.CharacterScenarios[key] = characterScenario;
                }
                characterScenario.PlayCount++;
                if (isActive) _state.GetCharacter(user.UsingCharacterId).CharacterBase.PlayerCharacter.CurrentScenarioId = scenarioId;
                return characterScenario;
            });
        }

        public JToken GetParty(string id)
        {
            return Read(() => _state.Characters.Values.Select(p => p.Party).FirstOrDefault(p => p != null && p.Id == id));
        }

        public JToken GetRoomCharacter(string roomId)
        {
            return Read(() => _state.Characters.Values.Where(p => p.CharacterBase.PlayerCharacter.RoomId == roomId).Select(p => p.Id).ToList());
        }

        public JToken GetRoundData(IdentifyToken token)
        {
            return Read(() => new List<QuestNotesCommon.Model.RoundData>());
        }

        /// <summary>
        /// the board the character stands on, or null
        /// </summary>
        private Board GetBoard(Character character)
        {
            Board board;
            return character != null && character.Board != null && character.Board.Id != null && _state.Boards.TryGetValue(character.Board.Id, out board) ? board : null;
        }

        /// <summary>
        /// the character enters a board: it leaves the one it stood on, and the others on both are told
        /// </summary>
        private Board JoinBoard(Character character, JoinMessage message)
        {
            LeaveBoard(character);
            Board board;
            if (!_state.Boards.TryGetValue(message.TargetId, out board))
            {
                // 持ち主のシナリオは空のまま: 最初に入ったキャラクターがボードを初期化して(オブジェクトの配置)知らせる
                board = new Board { Id = message.TargetId, Round = -1, IsOpened = true };
                _state.Boards[board.Id] = board;
            }
            board.CharacterIds.Add(character.Id);
            if (board.OperatorId == null)
            {
                board.OperatorId = character.Id;
            }
            character.Board = board;
            character.CharacterBase.PlayerCharacter.NavigateRequest = null;
            character.LocationX = message.Location.X;
            character.LocationY = message.Location.Y;
            PushBoard(board, character.Id, new LoginStateChangedMessage { State = LoginState.LoginBoard, NotifierId = board.OperatorId });
            return board;
        }

        /// <summary>
        /// the character leaves its board; the next one there becomes its operator
        /// </summary>
        private void LeaveBoard(Character character)
        {
            LeaveRoom(character);
            var board = GetBoard(character);
            if (board == null)
            {
                return;
            }
            board.CharacterIds.Remove(character.Id);
            if (board.OperatorId == character.Id)
            {
                board.OperatorId = board.CharacterIds.FirstOrDefault(_state.Characters.ContainsKey);
            }
            if (board.OperatorId == null)
            {
                // プレイヤーのいなくなったボードのアクティブシーンは終わる
                board.Round = -1;
            }
            character.Board = null;
            character.Location = QuestNotesCommon.Model.Board.Location.NoLocation;
            PushBoard(board, character.Id, new LoginStateChangedMessage { State = LoginState.LogoutBoard, NotifierId = board.OperatorId, BoardId = board.Id });
        }

        /// <summary>
        /// pushes a message from a character to the others on a board
        /// </summary>
        private void PushBoard(Board board, string fromCharacterId, CallbackMessageBase message)
        {
            message.FromCharacterId = fromCharacterId;
            message.BoardId = message.BoardId ?? board.Id;
            foreach (var characterId in board.CharacterIds.Where(p => p != fromCharacterId))
            {
                Push(characterId, message);
            }
        }

        /// <summary>
        /// the characters a broadcast goes to, by its BroadcastType and Target
        /// </summary>
        private IEnumerable<string> GetReceivers(Character character, BroadcastMessageBase message)
        {
            var board = GetBoard(character);
            var boardIds = board == null ? new List<string> { character.Id } : board.CharacterIds;
            switch (message.BroadcastType)
            {
                case BroadcastType.Personal:
                case BroadcastType.PersonalGlobal:
                    return new[] { message.Target };
                case BroadcastType.BoardOther:
                    return boardIds.Where(p => p != character.Id);
                case BroadcastType.BoardOperator:
                    return new[] { board == null ? character.Id : board.OperatorId };
                case BroadcastType.Party:
                    var partyId = message.Target ?? character.PartyId;
                    return partyId == null ? new[] { character.Id } : _state.Characters.Values.Where(p => p.PartyId == partyId).Select(p => p.Id);
                case BroadcastType.Room:
                    var roomId = message.Target ?? character.CharacterBase.PlayerCharacter.RoomId;
                    return _state.Characters.Values.Where(p => roomId != null && p.CharacterBase.PlayerCharacter.RoomId == roomId).Select(p => p.Id);
                case BroadcastType.Friend:
                    return character.CharacterBase.PlayerCharacter.CharacterFriend.Select(p => p.Character).Concat(new[] { character.Id });
                case BroadcastType.Scenario:
                    var scenarioId = character.CharacterBase.PlayerCharacter.CurrentScenarioId;
                    return _state.Characters.Values.Where(p => p.Id == character.Id || (scenarioId != null && p.CharacterBase.PlayerCharacter.CurrentScenarioId == scenarioId)).Select(p => p.Id);
                default:
                    return boardIds;
            }
        }

        /// <summary>
        /// puts an object of the board's scenario (an NPC, an enemy) on the board, and tells the characters there that
        /// it logged in, as they learn of a character that joins; the reply is its character id. Its base character is
        /// the scenario's own (Create: LocalSourceId) or one of the server's (CreateById), which the client loads.
        /// </summary>
        private string CreateObject(Board board, ObjectMessage message)
        {
            var boardObject = new Character
            {
                Id = Guid.NewGuid().ToString(),
                PrivateId = message.ObjectId,
                BaseCharacterId = message.BaseCharacterId,
                LocalSourceId = message.Type == ObjectMessageType.Create ? message.BaseCharacterId : null,
                BoardObject = message.BoardObject,
                Location = message.Location,
                IsVisible = message.IsVisible,
                ActualLevel = message.ActualLevel,
            };
            _state.Objects[boardObject.Id] = boardObject;
            board.CharacterIds.Add(boardObject.Id);
            PushBoard(board, boardObject.Id, new LoginStateChangedMessage { State = LoginState.LoginBoard, NotifierId = board.OperatorId });
            return boardObject.Id;
        }

        /// <summary>
        /// keeps a character variable in the character's progress in the board's scenario, which the client reads
        /// back when it loads the scenario again
        /// </summary>
        private void SaveVariable(Character character, Board board, VariableMessage message)
        {
            CharacterScenario characterScenario;
            if (message.VariableType != VariableType.Character || board.OwnerScenarioId == null
                || !_state.CharacterScenarios.TryGetValue(character.Id + "/" + board.OwnerScenarioId, out characterScenario))
            {
                return;
            }
            var id = characterScenario.Id + "@" + message.VariableId;
            var variable = characterScenario.CharacterVariable.FirstOrDefault(p => p.Id == id);
            if (variable == null)
            {
                variable = new CharacterVariable { Id = id, CharacterScenarioId = characterScenario.Id };
                characterScenario.CharacterVariable.Add(variable);
            }
            variable.Value = message.Value;
        }

        /// <summary>
        /// the messages of a logged-in character: entering boards, moving between them, and what it tells the others
        /// </summary>
        private object HandleCharacter(Character character, MessageBase message)
        {
            var board = GetBoard(character);
            if (message is MoveMessage && ((MoveMessage)message).RequestType == MoveRequestType.None) return HandleMove(character, board, (MoveMessage)message);
            if (message is EquipMessage) return HandleEquip(character, board, (EquipMessage)message);
            if (message is ClassMessage) return HandleClass(character, board, (ClassMessage)message);
            if (message is SkillLevelUpMessage) return HandleSkillLevelUp(character, board, (SkillLevelUpMessage)message);
            if (message is LevelSyncMessage) return HandleLevelSync(character, board, (LevelSyncMessage)message);
            if (message is CharacterDataMessage) return HandleCharacterData(character, board, (CharacterDataMessage)message);
            if (message is ItemMessage) HandleItemUse(character, (ItemMessage)message);
            if (message is QuestStateMessage) return HandleQuestState(character, board, (QuestStateMessage)message);
            if (message is ReviewMessage) return HandleReview(character, (ReviewMessage)message);
            if (message is BlockMessage) return HandleBlock(character, (BlockMessage)message);
            if (message is ReportMessage) return HandleReport(character, (ReportMessage)message);
            if (message is RoundChangeMessage && board != null) return HandleRoundChange(character, board, (RoundChangeMessage)message);
            if (message is ShopMessage) return HandleShop(character, board, (ShopMessage)message);
            if (message is RepositoryMessage) return HandleRepository(character, board, (RepositoryMessage)message);
            if (message is CraftMessage) return HandleCraft(character, board, (CraftMessage)message);
            if (message is CustomizeMessage) return HandleCustomize(character, board, (CustomizeMessage)message);
            if (message is SendMailMessage) return HandleSendMail(character, board, (SendMailMessage)message);
            if (message is MailMessage) return HandleMail(character, board, (MailMessage)message);
            if (message is InviteMessageBase && ((InviteMessageBase)message).InviteType != InviteType.Scenario) return HandleInvitation(character, board, (InviteMessageBase)message);
            if (message is TradeMessage) return HandleTrade(character, board, (TradeMessage)message);
            if (message is FriendMessage) return HandleFriend(character, board, (FriendMessage)message);
            if (message is PartyMessage) return HandleParty(character, board, (PartyMessage)message);
            if (message is RoomMessage) return HandleRoom(character, board, (RoomMessage)message);
            if (message is AttendMessageBase && ((AttendMessageBase)message).AttendType != AttendType.Board) return HandleAttend(character, board, (AttendMessageBase)message);
            if (message is JoinMessage && ((JoinMessage)message).AttendType == AttendType.Board)
            {
                return JoinBoard(character, (JoinMessage)message);
            }
            if (message is NavigateMessage)
            {
                // 移動はサーバーの折り返しで始まる(取り消しのURLなしは折り返さない)
                var navigate = (NavigateMessage)message;
                character.CharacterBase.PlayerCharacter.NavigateRequest = navigate.Url;
                if (navigate.Url != null)
                {
                    Push(character.Id, new NavigateMessage { Url = navigate.Url, X = navigate.X, Y = navigate.Y, FromCharacterId = character.Id, BoardId = board == null ? null : board.Id });
                }
                return null;
            }
            if (message is NavigateSpecialMessage)
            {
                var playerCharacter = character.CharacterBase.PlayerCharacter;
                var url = playerCharacter.HomePoint;
                if (((NavigateSpecialMessage)message).Type == NavigateSpecialType.QuestPoint && playerCharacter.CurrentScenarioId != null)
                {
                    url = playerCharacter.QuestEnterBoardId ?? playerCharacter.CurrentScenarioId;
                    // クエストのやり直し: キャラクターは全回復して(クリアや失敗の通知で隠れたのも)クエストポイントに戻る
                    Push(character.Id, new StatusMessage { Status = QuestNotesCommon.Enums.Statuses.All, TargetCharacterId = character.Id, FromCharacterId = character.Id });
                }
                else
                {
                    playerCharacter.CurrentScenarioId = null;
                    character.Party = null;
                    // ホームへは、クエストを離れたキャラクターをサーバーのデータで読み込み直してから移動する
                    url = QuestNotesCommon.Model.Board.BoardNavigator.IsRequestedRefreshBeforeNavigating + url;
                }
                // the tip it stood on belongs to the board it leaves: the character it reads back joins at the entry
                character.Location = QuestNotesCommon.Model.Board.Location.NoLocation;
                if (board != null)
                {
                    Push(character.Id, new NavigateMessage { Url = url, X = -1, Y = -1, FromCharacterId = character.Id, BoardId = board.Id });
                }
                return null;
            }
            if (message is ObjectMessage && board != null
                && (((ObjectMessage)message).Type == ObjectMessageType.Create || ((ObjectMessage)message).Type == ObjectMessageType.CreateById))
            {
                return CreateObject(board, (ObjectMessage)message);
            }
            if (message is BoardMessage && board != null)
            {
                var boardMessage = (BoardMessage)message;
                if (boardMessage.Type == BoardMessageType.Name)
                {
                    board.Name = boardMessage.Value;
                }
                else if (boardMessage.Type == BoardMessageType.OwnerScenarioId)
                {
                    board.OwnerScenarioId = boardMessage.Value;
                }
            }
            if (message is VariableMessage && board != null)
            {
                SaveVariable(character, board, (VariableMessage)message);
            }
            if (message is VariableMessage && ((VariableMessage)message).VariableType.IsPrivate())
            {
                // a character's own variable is kept for it, and not told to the others on the board
                return null;
            }
            var callback = message as CallbackMessageBase;
            if (callback == null)
            {
                return null;
            }
            // 受け取った側が送り主と場所を知るように埋める(移動の応答は元の送り主のまま)
            if (!(message is MoveMessage && ((MoveMessage)message).RequestType == MoveRequestType.Callback && callback.FromCharacterId != null))
            {
                callback.FromCharacterId = character.Id;
            }
            callback.BoardId = board == null ? null : board.Id;
            IEnumerable<string> receivers;
            if (message is BroadcastMessageBase)
            {
                receivers = GetReceivers(character, (BroadcastMessageBase)message).ToList();
            }
            else if (message is MoveMessage)
            {
                var move = (MoveMessage)message;
                if (move.RequestType == MoveRequestType.Request)
                {
                    var target = _state.GetCharacter(move.TargetCharacterId);
                    receivers = new[] { target != null && _state.CharacterConnections.ContainsKey(target.Id) ? target.Id : board == null ? character.Id : board.OperatorId };
                }
                else
                {
                    receivers = (board == null ? new List<string> { character.Id } : board.CharacterIds).Where(p => (move.IsBroadcast && move.RequestType == MoveRequestType.Callback) || p != character.Id).ToList();
                }
                // 自分か、ボードのオブジェクト(その移動は管理者が知らせる)の位置を覚える
                var moved = move.TargetCharacterId == character.Id ? character : _state.GetObject(move.TargetCharacterId);
                if (moved != null && move.RequestType == MoveRequestType.None)
                {
                    moved.LocationX = move.X;
                    moved.LocationY = move.Y;
                }
            }
            else
            {
                receivers = (board == null ? new List<string>() : board.CharacterIds).Where(p => p != character.Id).ToList();
            }
            foreach (var receiver in receivers.Distinct())
            {
                Push(receiver, callback);
            }
            if (message is ChatMessage || message is StampChatMessage || message is DiceChatMessage)
            {
                // 個人宛ての会話・スタンプ・ダイスは届いたかどうかを答える
                return receivers.Any(p => p != character.Id && _state.CharacterConnections.ContainsKey(p));
            }
            return null;
        }
    }
}

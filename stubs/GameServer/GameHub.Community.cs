// Part of the game-server stand-in (see Program.cs): the hub's community: mail, parties, rooms, friends, blocks and
// trades between characters, kept in the run's state and told to the characters they concern.
using System;
using System.Collections.Generic;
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
        /// the user who plays a character
        /// </summary>
        private User GetOwner(Character character)
        {
            User user;
            return _state.Users.TryGetValue(character.CharacterBase.PlayerCharacter.UserId, out user) ? user : null;
        }

        /// <summary>
        /// the items in users' storages and attached to their mails
        /// </summary>
        private IEnumerable<CharacterItem> UserItems
        {
            get { return _state.Users.Values.SelectMany(p => p.CharacterItem.Concat(p.Mail.Where(m => m.AttachedItem != null).Select(m => m.AttachedItem))); }
        }

        /// <summary>
        /// a mail to a character: kept in its user's mail box, with the item attached taken from the sender, and pushed
        /// </summary>
        private object HandleSendMail(Character character, Board board, SendMailMessage message)
        {
            var target = _state.GetCharacter(message.Mail.To);
            if (target == null)
            {
                return null;
            }
            var mail = message.Mail;
            mail.Id = Guid.NewGuid().ToString();
            mail.From = character.CharacterBase.Name;
            mail.FromCharacterId = character.Id;
            mail.ReceiveDate = DateTime.Now;
            mail.UserId = target.CharacterBase.PlayerCharacter.UserId;
            mail.AttachedItem = character.CharacterBase.CharacterItem.FirstOrDefault(p => p.Id == mail.AttachedItemId);
            mail.AttachedItemId = mail.AttachedItem == null ? null : mail.AttachedItem.Id;
            character.CharacterBase.CharacterItem.Remove(mail.AttachedItem);
            GetOwner(target).Mail.Insert(0, mail);
            Push(target.Id, new SendMailMessage { Mail = mail, FromCharacterId = character.Id });
            return null;
        }

        /// <summary>
        /// the user's mails read (the item attached goes to the user's storage), deleted, protected or unprotected
        /// </summary>
        private object HandleMail(Character character, Board board, MailMessage message)
        {
            var user = GetOwner(character);
            foreach (var mail in user.Mail.Where(p => message.Ids.Contains(p.Id)).ToList())
            {
                switch (message.MailMessageType)
                {
                    case MailMessageType.Read:
                        mail.IsRead = true;
                        if (mail.AttachedItem != null)
                        {
                            mail.AttachedItem.UserId = user.Id;
                            mail.AttachedItem.OwnerId = null;
                            user.CharacterItem.Add(mail.AttachedItem);
                            mail.AttachedItem = null;
                            mail.AttachedItemId = null;
                        }
                        break;
                    case MailMessageType.Delete:
                        user.Mail.Remove(mail);
                        break;
                    default:
                        mail.IsProtected = message.MailMessageType == MailMessageType.Protect;
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// an invitation (trade, friend, party, room), its acceptance or its cancellation
        /// </summary>
        private object HandleInvitation(Character character, Board board, InviteMessageBase message)
        {
            if (message is AcceptMessage)
            {
                return HandleAccept(character, board, (AcceptMessage)message);
            }
            if (message is CancelMessage)
            {
                return HandleCancel(character, board, (CancelMessage)message);
            }
            return HandleInvite(character, board, (InviteMessage)message);
        }

        /// <summary>
        /// an invitation told to the character invited
        /// </summary>
        private object HandleInvite(Character character, Board board, InviteMessage message)
        {
            var target = _state.GetCharacter(message.TargetId);
            if (message.InviteType == InviteType.Friend && target != null && GetFriend(character, target.Id) == null)
            {
                AddFriend(character, target, FriendState.Inviting);
                AddFriend(target, character, FriendState.Invited);
            }
            if (message.InviteType == InviteType.PartyNpc || message.InviteType == InviteType.PartyNpcGuest)
            {
                return AddPartyNpc(character, board, message);
            }
            if (message.InviteType == InviteType.Party && character.Party != null)
            {
                message.Value = character.Party.Name;
            }
            message.FromCharacterId = character.Id;
            Push(message.TargetId, message);
            return null;
        }

        /// <summary>
        /// an invitation accepted: a trade starts (both open it), or is confirmed (once both have, the offers change hands)
        /// </summary>
        private object HandleAccept(Character character, Board board, AcceptMessage message)
        {
            var target = _state.GetCharacter(message.TargetId);
            if (target == null)
            {
                return null;
            }
            if (message.InviteType == InviteType.TradeStart)
            {
                _state.TradeOffers[character.Id] = new TradeMessage { TargeCharacterId = target.Id, CharacterItemIds = new string[0] };
                _state.TradeOffers[target.Id] = new TradeMessage { TargeCharacterId = character.Id, CharacterItemIds = new string[0] };
                Push(target.Id, new AcceptMessage { InviteType = InviteType.TradeStart, TargetId = target.Id, FromCharacterId = character.Id });
                Push(character.Id, new AcceptMessage { InviteType = InviteType.TradeStart, TargetId = character.Id, FromCharacterId = target.Id });
            }
            else if (message.InviteType == InviteType.Party && target.Party != null)
            {
                LeaveParty(character);
                JoinParty(target.Party, character);
                Push(character.Id, new AcceptMessage { InviteType = InviteType.Party, TargetId = target.Party.Id, FromCharacterId = target.Id });
            }
            else if (message.InviteType == InviteType.Friend && GetFriend(character, target.Id) != null)
            {
                GetFriend(character, target.Id).FriendState = FriendState.None;
                GetFriend(target, character.Id).FriendState = FriendState.None;
                message.FromCharacterId = character.Id;
                Push(target.Id, message);
            }
            else if (message.InviteType == InviteType.Trade && IsTrading(character, target))
            {
                _state.TradeConfirmed.Add(character.Id);
                if (_state.TradeConfirmed.Contains(target.Id))
                {
                    ChangeHands(character, target);
                    ChangeHands(target, character);
                    EndTrade(character, target);
                    Push(target.Id, new AcceptMessage { InviteType = InviteType.Trade, TargetId = target.Id, FromCharacterId = character.Id });
                    Push(character.Id, new AcceptMessage { InviteType = InviteType.Trade, TargetId = character.Id, FromCharacterId = target.Id });
                }
            }
            return null;
        }

        private bool IsTrading(Character character, Character target)
        {
            TradeMessage offer, targetOffer;
            return _state.TradeOffers.TryGetValue(character.Id, out offer) && offer.TargeCharacterId == target.Id
                && _state.TradeOffers.TryGetValue(target.Id, out targetOffer) && targetOffer.TargeCharacterId == character.Id;
        }

        private void EndTrade(Character character, Character target)
        {
            _state.TradeOffers.Remove(character.Id);
            _state.TradeOffers.Remove(target.Id);
            _state.TradeConfirmed.Remove(character.Id);
            _state.TradeConfirmed.Remove(target.Id);
        }

        /// <summary>
        /// the items and money a character offered go to the other, who is told of the money
        /// </summary>
        private void ChangeHands(Character character, Character target)
        {
            var offer = _state.TradeOffers[character.Id];
            foreach (var item in character.CharacterBase.CharacterItem.Where(p => offer.CharacterItemIds.Contains(p.Id)).ToList())
            {
                character.CharacterBase.CharacterItem.Remove(item);
                item.OwnerId = target.Id;
                target.CharacterBase.CharacterItem.Add(item);
            }
            character.CharacterBase.PlayerCharacter.Money -= offer.Money;
            target.CharacterBase.PlayerCharacter.Money += offer.Money;
            if (offer.Money != 0)
            {
                Push(character.Id, new MoneyMessage { TargetCharacterId = character.Id, Value = -offer.Money });
                Push(target.Id, new MoneyMessage { TargetCharacterId = target.Id, Value = offer.Money });
            }
        }

        /// <summary>
        /// a character's offer in a trade, kept and told to the other; a new offer takes back a confirmation
        /// </summary>
        private object HandleTrade(Character character, Board board, TradeMessage message)
        {
            var target = _state.GetCharacter(message.TargeCharacterId);
            if (target == null || !IsTrading(character, target))
            {
                return null;
            }
            message.CharacterItemIds = message.CharacterItemIds ?? new string[0];
            _state.TradeOffers[character.Id] = message;
            _state.TradeConfirmed.Remove(character.Id);
            _state.TradeConfirmed.Remove(target.Id);
            message.FromCharacterId = character.Id;
            Push(target.Id, message);
            return null;
        }

        /// <summary>
        /// an invitation or a trade cancelled: the trade ends and nothing changes hands; the other is told
        /// </summary>
        private object HandleCancel(Character character, Board board, CancelMessage message)
        {
            var target = _state.GetCharacter(message.TargetId);
            if (target != null && message.InviteType == InviteType.Trade && IsTrading(character, target))
            {
                EndTrade(character, target);
            }
            if (target != null && message.InviteType == InviteType.Friend)
            {
                RemoveFriend(character, target);
            }
            message.FromCharacterId = character.Id;
            Push(message.TargetId, message);
            return null;
        }

        /// <summary>
        /// a character's friendship with another (asked, accepted or not yet), or null
        /// </summary>
        private CharacterFriend GetFriend(Character character, string targetId)
        {
            return character.CharacterBase.PlayerCharacter.CharacterFriend.FirstOrDefault(p => p.Character == targetId);
        }

        private void AddFriend(Character character, Character target, FriendState state)
        {
            character.CharacterBase.PlayerCharacter.CharacterFriend.Add(new CharacterFriend
            {
                Id = Guid.NewGuid().ToString(), Owner = character.Id, Character = target.Id, State = state.ToString(),
                PlayerCharacterTarget = target.CharacterBase.PlayerCharacter,
            });
        }

        /// <summary>
        /// a friendship ends on both sides
        /// </summary>
        private void RemoveFriend(Character character, Character target)
        {
            character.CharacterBase.PlayerCharacter.CharacterFriend.Remove(GetFriend(character, target.Id));
            target.CharacterBase.PlayerCharacter.CharacterFriend.Remove(GetFriend(target, character.Id));
        }

        /// <summary>
        /// a friend removed (FriendMessage Delete)
        /// </summary>
        private object HandleFriend(Character character, Board board, FriendMessage message)
        {
            var target = _state.GetCharacter(message.TargetId);
            if (target != null && message.Operation == DataOperations.Delete)
            {
                RemoveFriend(character, target);
            }
            return null;
        }

        /// <summary>
        /// tells a character's friends that it logged in or out
        /// </summary>
        private void NotifyFriends(Character character, LoginState state)
        {
            foreach (var friend in character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.FriendState == FriendState.None))
            {
                Push(friend.Character, new LoginStateChangedMessage { State = state, FromCharacterId = character.Id });
            }
        }

        /// <summary>
        /// a party created by the character, who leaves the one it was in: the reply
        /// </summary>
        private object HandleParty(Character character, Board board, PartyMessage message)
        {
            LeaveParty(character);
            var party = new Party { Id = Guid.NewGuid().ToString(), OwnerId = character.Id, OperatorId = character.Id, Name = message.Name };
            party.Character.Add(character);
            character.Party = party;
            return party;
        }

        /// <summary>
        /// a character joins a party: the players already in it are told (AcceptMessage from the one who joined)
        /// </summary>
        private void JoinParty(Party party, Character character)
        {
            foreach (var member in party.Character.Where(p => _state.Characters.ContainsKey(p.Id)))
            {
                Push(member.Id, new AcceptMessage { InviteType = InviteType.Party, TargetId = party.Id, FromCharacterId = character.Id });
            }
            party.Character.Add(character);
            character.Party = party;
        }

        /// <summary>
        /// a character leaves its party (by leaving or kicked): the players left are told, the next of them owns it if
        /// it owned it, and the party ends with its last player
        /// </summary>
        private void LeaveParty(Character character)
        {
            var party = character.Party;
            if (party == null)
            {
                return;
            }
            party.Character.Remove(character);
            character.Party = null;
            if (_state.Objects.Remove(character.Id))
            {
                LeaveBoard(character);
            }
            var players = party.Character.Where(p => _state.Characters.ContainsKey(p.Id)).ToList();
            if (party.OwnerId == character.Id && players.Any())
            {
                party.OwnerId = party.OperatorId = players.First().Id;
            }
            foreach (var player in players)
            {
                Push(player.Id, new LeaveMessage { AttendType = AttendType.Party, TargetId = party.Id, OwnerId = party.OwnerId, NotifierId = party.OperatorId, FromCharacterId = character.Id });
            }
            if (!players.Any())
            {
                party.Character.ToList().ForEach(LeaveParty);
            }
        }

        /// <summary>
        /// a character (one of the user's own, or another player's found for the party) joins the inviter's party as an
        /// NPC, on the inviter's board; the inviter without a party gets one. The reply: the new party member's id
        /// </summary>
        private object AddPartyNpc(Character character, Board board, InviteMessage message)
        {
            var characterBase = _state.Characters.Values.Select(p => p.CharacterBase).FirstOrDefault(p => p.Id == message.TargetId);
            if (characterBase == null || board == null)
            {
                return null;
            }
            if (character.Party == null)
            {
                HandleParty(character, board, new PartyMessage { Name = Party.GetDefaultName(character) });
            }
            int level;
            var npc = new Character
            {
                Id = Guid.NewGuid().ToString(), BaseCharacterId = characterBase.Id, CharacterBase = characterBase, IsPartyMember = true, IsLogin = true,
                IsTemp = message.InviteType == InviteType.PartyNpcGuest, Board = board, LocationX = character.LocationX, LocationY = character.LocationY,
                ActualLevel = int.TryParse(message.Value, out level) ? level : characterBase.Level,
            };
            _state.Objects[npc.Id] = npc;
            board.CharacterIds.Add(npc.Id);
            PushBoard(board, npc.Id, new LoginStateChangedMessage { State = LoginState.LoginBoard, NotifierId = board.OperatorId });
            JoinParty(character.Party, npc);
            return npc.Id;
        }

        /// <summary>
        /// joining, leaving or kicking from a party or a room
        /// </summary>
        private object HandleAttend(Character character, Board board, AttendMessageBase message)
        {
            if (message.AttendType == AttendType.Room && message is JoinMessage)
            {
                return JoinRoom(character, board, (JoinMessage)message);
            }
            if (message.AttendType == AttendType.Room && message is LeaveMessage)
            {
                LeaveRoom(character);
            }
            else if (message.AttendType == AttendType.Party && message is LeaveMessage)
            {
                LeaveParty(character);
            }
            else if (message.AttendType == AttendType.Party && message is KickMessage && character.Party != null)
            {
                var target = character.Party.Character.FirstOrDefault(p => p.Id == ((KickMessage)message).TargetCharacterId);
                if (target != null && character.Party.OwnerId == character.Id)
                {
                    LeaveParty(target);
                    message.FromCharacterId = character.Id;
                    Push(target.Id, message);
                }
            }
            return null;
        }

        /// <summary>
        /// the room a character is in, or null
        /// </summary>
        private Room GetRoom(Character character)
        {
            var roomId = character.CharacterBase.PlayerCharacter.RoomId;
            return roomId == null ? null : _state.Boards.Values.SelectMany(p => p.Room).FirstOrDefault(p => p.Id == roomId);
        }

        /// <summary>
        /// a room created on the character's board (its owner enters it; everyone there is told, not of its password)
        /// </summary>
        private object HandleRoom(Character character, Board board, RoomMessage message)
        {
            if (message.Type != RoomMessageType.Create || board == null)
            {
                return null;
            }
            LeaveRoom(character);
            var room = new Room
            {
                // セッションのルームはシナリオのIDを名前とIDにする(SessionSearchViewModel がIDでシナリオを読む)
                Id = message.IsSession ? message.Name : Guid.NewGuid().ToString(), Name = message.Name, Password = message.Password, HasPassword = !string.IsNullOrEmpty(message.Password),
                MaxCount = message.MaxCount, OwnerId = character.Id, BoardId = board.Id, IsSession = message.IsSession,
            };
            room.PlayerCharacter.Add(character.CharacterBase.PlayerCharacter);
            character.CharacterBase.PlayerCharacter.RoomId = room.Id;
            board.Room.Add(room);
            PushBoard(board, null, new RoomMessage
            {
                Type = RoomMessageType.Create, RoomId = room.Id, Name = room.Name, MaxCount = room.MaxCount, HasPassword = room.HasPassword,
                OwnerId = room.OwnerId, IsSession = room.IsSession,
            });
            return null;
        }

        /// <summary>
        /// a character enters a room with its password, while there is a place: the reply is the room (null: refused);
        /// those in it are told
        /// </summary>
        private object JoinRoom(Character character, Board board, JoinMessage message)
        {
            var room = board == null ? null : board.Room.FirstOrDefault(p => p.Id == message.TargetId);
            if (room == null || (room.HasPassword && room.Password != message.Password) || room.PlayerCharacter.Count >= room.MaxCount)
            {
                return null;
            }
            LeaveRoom(character);
            foreach (var member in room.PlayerCharacter)
            {
                Push(member.Id, new JoinMessage { AttendType = AttendType.Room, TargetId = room.Id, FromCharacterId = character.Id, BoardId = board.Id });
            }
            room.PlayerCharacter.Add(character.CharacterBase.PlayerCharacter);
            character.CharacterBase.PlayerCharacter.RoomId = room.Id;
            return room;
        }

        /// <summary>
        /// a player leaves its room: those left are told (the next owns it if it owned it), and an empty room ends
        /// </summary>
        private void LeaveRoom(Character character)
        {
            if (!_state.Characters.ContainsKey(character.Id))
            {
                return;
            }
            var room = GetRoom(character);
            character.CharacterBase.PlayerCharacter.RoomId = null;
            if (room == null)
            {
                return;
            }
            room.PlayerCharacter.Remove(character.CharacterBase.PlayerCharacter);
            var board = _state.Boards[room.BoardId];
            if (!room.PlayerCharacter.Any())
            {
                board.Room.Remove(room);
                PushBoard(board, null, new RoomMessage { Type = RoomMessageType.Destroy, RoomId = room.Id });
                return;
            }
            if (room.OwnerId == character.Id)
            {
                room.OwnerId = room.PlayerCharacter.First().Id;
            }
            foreach (var member in room.PlayerCharacter)
            {
                Push(member.Id, new LeaveMessage { AttendType = AttendType.Room, TargetId = room.Id, OwnerId = room.OwnerId, FromCharacterId = character.Id, BoardId = board.Id });
            }
        }
    }
}

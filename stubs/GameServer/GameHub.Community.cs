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
            message.FromCharacterId = character.Id;
            Push(message.TargetId, message);
            return null;
        }
    }
}

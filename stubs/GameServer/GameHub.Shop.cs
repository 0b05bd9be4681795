// Part of the game-server stand-in (see Program.cs): the shop, the repository (the user's warehouse, which the client
// reads through the OData feed CharacterItem), the craft from a recipe and the customize of an item or a skill.
using System;
using System.Linq;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Craft;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub
    {
        /// <summary>
        /// a new item of the character's, which its client is told to get (ItemMessage)
        /// </summary>
        private CharacterItem GiveItem(Character character, Item item)
        {
            var characterItem = new CharacterItem { Id = Guid.NewGuid().ToString(), OwnerId = character.Id, BaseItem = item.Id, Item = item };
            character.CharacterBase.CharacterItem.Add(characterItem);
            Push(character.Id, new ItemMessage { ItemMessageType = ItemMessageType.Get, CharacterItemId = characterItem.Id, TargetCharacterId = character.Id });
            return characterItem;
        }

        /// <summary>
        /// the character's money changes, and its client is told (MoneyMessage)
        /// </summary>
        private void ChangeMoney(Character character, int value)
        {
            character.CharacterBase.PlayerCharacter.Money += value;
            Push(character.Id, new MoneyMessage { TargetCharacterId = character.Id, Value = value });
        }

        /// <summary>
        /// buys the wares named and sells the character's items named, at the prices the client reckoned by
        /// (ShopCommandConsumerBase.Deal: an item sells for half its price; Money is what the scenario's own items made)
        /// </summary>
        private object HandleShop(Character character, Board board, ShopMessage message)
        {
            var buys = (message.BuyIds ?? new string[0]).Where(_state.ShopItems.ContainsKey).Select(p => _state.ShopItems[p]).ToList();
            var sells = character.CharacterBase.CharacterItem.Where(p => (message.SellIds ?? new string[0]).Contains(p.Id)).ToList();
            var money = sells.Sum(p => p.Price / 2) - buys.Sum(p => p.Price) + message.Money;
            if (-money > character.CharacterBase.PlayerCharacter.TotalMoney)
            {
                return null;
            }
            foreach (var item in sells)
            {
                character.CharacterBase.CharacterItem.Remove(item);
                Push(character.Id, new ItemMessage { ItemMessageType = ItemMessageType.Delete, CharacterItemId = item.Id, TargetCharacterId = character.Id });
            }
            foreach (var item in buys)
            {
                GiveItem(character, item.Item);
            }
            ChangeMoney(character, money);
            return null;
        }

        /// <summary>
        /// puts the character's items in its user's repository (Add), takes them out (Delete), or sets the money kept
        /// there (SetMoney), the rest going to or coming from the character
        /// </summary>
        private object HandleRepository(Character character, Board board, RepositoryMessage message)
        {
            var user = _state.Users[character.CharacterBase.PlayerCharacter.UserId];
            var ids = message.CharacterItemIds ?? new string[0];
            if (message.Type == RepositoryMessageType.Add)
            {
                foreach (var item in character.CharacterBase.CharacterItem.Where(p => ids.Contains(p.Id)).ToList())
                {
                    character.CharacterBase.CharacterItem.Remove(item);
                    item.UserId = user.Id;
                    user.CharacterItem.Add(item);
                }
            }
            else if (message.Type == RepositoryMessageType.Delete)
            {
                foreach (var item in user.CharacterItem.Where(p => ids.Contains(p.Id)).ToList())
                {
                    user.CharacterItem.Remove(item);
                    item.UserId = null;
                    character.CharacterBase.CharacterItem.Add(item);
                }
            }
            else if (message.Money >= 0 && message.Money <= user.Money + character.CharacterBase.PlayerCharacter.Money)
            {
                character.CharacterBase.PlayerCharacter.Money += user.Money - message.Money;
                user.Money = message.Money;
            }
            return null;
        }

        /// <summary>
        /// makes the recipe's item from the materials given, in the recipe's order, for its cost; the recipe and the
        /// materials are used up. The reply: whether it was made
        /// </summary>
        private object HandleCraft(Character character, Board board, CraftMessage message)
        {
            var items = character.CharacterBase.CharacterItem;
            var recipe = items.FirstOrDefault(p => p.Id == message.RecipeId);
            var effect = recipe == null ? null : recipe.EffectList.FirstOrDefault(p => p.ClientEffectType == EffectType.Recipe);
            var recipeData = effect == null ? null : effect.GetTagObject<RecipeData>();
            var materials = (message.MaterialItemIds ?? new string[0]).Select(id => items.FirstOrDefault(p => p.Id == id)).ToList();
            if (recipeData == null || !recipeData.Validate(materials) || materials.Distinct().Count() != materials.Count
                || character.CharacterBase.PlayerCharacter.TotalMoney < recipeData.Cost || !_state.Items.ContainsKey(recipeData.ItemId))
            {
                return false;
            }
            items.Remove(recipe);
            foreach (var material in materials)
            {
                items.Remove(material);
            }
            GiveItem(character, _state.Items[recipeData.ItemId]);
            ChangeMoney(character, -recipeData.Cost);
            return true;
        }

        /// <summary>
        /// keeps the new look of one of the character's items or skills, and tells it to the characters the message goes to
        /// </summary>
        private object HandleCustomize(Character character, Board board, CustomizeMessage message)
        {
            var characterBase = character.CharacterBase;
            ICustomizable target = message.Type == CustomizeMessageType.Item
                ? (ICustomizable)characterBase.CharacterItem.FirstOrDefault(p => p.Id == message.TargetId)
                : characterBase.CharacterSkill.FirstOrDefault(p => p.Id == message.TargetId);
            if (target == null)
            {
                return null;
            }
            target.Customize = message.Data;
            message.FromCharacterId = character.Id;
            message.BoardId = board == null ? null : board.Id;
            foreach (var receiver in GetReceivers(character, message).Concat(new[] { character.Id }).Distinct())
            {
                Push(receiver, message);
            }
            return null;
        }
    }
}

/*
 * Settles a shop trade from the chosen sell and buy lists for the shop command's consumers. Deal
 * checks honor and money, deducts honor locally, stores the traded item ids in the configured
 * variables and sends a ShopMessage.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Command
{
    public abstract class ShopCommandConsumerBase : CommandConsumerBase<ShopCommand>
    {
        public void Deal(IEnumerable<CharacterItem> sellItems, IEnumerable<CharacterItem> buyItems)
        {
            // With nothing to trade, the method returns without a log message.
            if(!sellItems.Any() && !buyItems.Any())
            {
                return;
            }

            // The net cost is the buy prices minus half of each sell price. For example, buying
            // items priced 100 and 50 and selling one priced 80 gives 150 - 40 = 110.
            var sumMoney = buyItems.Select(p => p.Price).Sum();
            sumMoney -= sellItems.Select(p => p.Price / 2).Sum();

            var honor = buyItems.Select(p => p.Item.Honor).Sum();

            // Honor is checked before money and is counted only from bought items.
            if (honor > UserDataManager.User.Honor)
            {
                UserDataManager.MainView.LogView.AddMessage("取引をキャンセルしました。名誉点が足りません。");
                return;
            }
            else if (sumMoney > UserDataManager.Character.CharacterBase.PlayerCharacter.TotalMoney)
            {
                UserDataManager.MainView.LogView.AddMessage("取引をキャンセルしました。お金が足りません。");
                return;
            }

            UserDataManager.User.Honor -= honor;
            UserDataManager.MainView.LogView.AddMessage("取引をしました。");

            List<string> sellReault = sellItems.Select(p => p.Id).ToList();
            List<string> buyReault = buyItems.Select(p => p.Id).ToList();

            if(!string.IsNullOrEmpty(this.Command.BuyItemIdContainerVariableId))
            {
                var variableId = this.Command.BuyItemIdContainerVariableId.GetActualId(this.Invoker);
                UserDataManager.VariableManager.SetCollection(variableId, buyReault, this.Invoker);
            }

            if (!string.IsNullOrEmpty(this.Command.SellItemIdContainerVariableId))
            {
                var variableId = this.Command.SellItemIdContainerVariableId.GetActualId(this.Invoker);
                UserDataManager.VariableManager.SetCollection(variableId, sellReault, this.Invoker);
            }

            // The message money covers local items only: half of the local sell prices minus the
            // local buy prices. Buying a local item at 100 and selling one at 60 gives 30 - 100 =
            // -70.
            var localBuy = buyItems.Where(p => p.IsLocal).Select(p => p.Price).Sum();
            var localSell = sellItems.Where(p => p.IsLocal).Select(p => p.Price / 2).Sum() - localBuy;

            ShopMessage message = new ShopMessage();
            message.BuyIds = buyReault.ToArray();
            message.SellIds = sellReault.ToArray();
            message.Money = localSell;

            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }
    }
}

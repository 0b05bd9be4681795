/*
 * Item selector for shop stock. Load fetches ItemIds through the scenario data, marks each item as
 * on sale and appends it, and the select button uses a fixed label.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item
{
    public class ShopItemSelector : SelectorViewModelBase<CharacterItem>
    {
        public List<string> ItemIds { get; set; }

        public override Task Load()
        {
            // Returns the load task itself, unlike the other selectors. Items is not cleared
            // first, so each Load appends another copy. If the load fails, reading Result throws
            // AggregateException inside the continuation.
            return UserDataManager.ScenarioData.LoadItems(ItemIds).ContinueWith(p =>
            {
                foreach (var item in p.Result)
                {
                    item.IsOnShop = true;
                    Items.Add(item);
                }
            });
        }

        public override string SelectButtonText
        {
            get
            {
                return "選択";
            }
        }
    }
}

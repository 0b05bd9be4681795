/*
 * Caches items, giving the current scenario's items priority over cached ones and loading missing
 * items from the local database or the server. Set persists an item, inflates its effect lists and
 * clears its CharacterItem link before caching it.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Utility.DefaultFactory;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    public class ItemContainer : DataContainerBase<Item>
    {
        public override Item Get(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;

            // Scenario items are returned as they are, without entering the cache.
            if (UserDataManager.ScenarioData != null)
            {
                var localItem = UserDataManager.ScenarioData.Items.Find(id);
                if (localItem != null)
                    return localItem;
            }
            return base.Get(id);
        }

        /// <summary>
        /// 与えられたIDの持ち物のタスクを取得します。
        /// </summary>
        /// <param name="id"></param>
        /// <returns>持ち物</returns>
        public override Task<Item> GetOrLoadAsync(string id)
        {
            Item item = this.Get(id);

            if (item != null)
                return item.AsTask();

            // Memory and scenario data come first. Load then merges concurrent requests, and
            // LoadOrRequest tries the local database before the server.
            return this.Load(id, () => LoadOrRequest(id, () => UserDataManager.QuestNotesClient.GetItemTaskAsync(id)));
        }

        public override Task<Item> Set(Item value)
        {
            // An item with no id is neither persisted nor cached but is still returned.
            if (!String.IsNullOrEmpty(value.Id))
            {
                UserDataManager.LocalDatabaseManager.Set<Item>(value.Id, value);

                value.EffectListUse.Inflate();
                value.EffectListEquip.Inflate();
                //Itemにキャラクターアイテムを持たせない
                value.CharacterItem = null;

                this.Add(value);
            }
            return value.AsTask();
        }
    }


}

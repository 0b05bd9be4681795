/*
 * Caches item series, looking in memory, then the local database, then the server. Set persists
 * each series with a non-empty id, inflates its use, equip and weapon effect lists, and caches it.
 * No scenario data is consulted.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    public class ItemSeriesContainer : DataContainerBase<ItemSeries>
    {
        public override Task<ItemSeries> GetOrLoadAsync(string id)
        {
            ItemSeries itemSeries = this.Get(id);

            if (itemSeries != null)
                return itemSeries.AsTask();

            return this.Load(id, () => LoadOrRequest(id, () => UserDataManager.QuestNotesClient.GetItemSeriesTaskAsync(id)));
        }

        public override Task<ItemSeries> Set(ItemSeries value)
        {
            // Empty ids are skipped, but the value is still returned.
            if (!String.IsNullOrEmpty(value.Id))
            {
                UserDataManager.LocalDatabaseManager.Set<ItemSeries>(value.Id, value);
                value.EffectListUse.Inflate();
                value.EffectListEquip.Inflate();
                value.EffectListWeapon.Inflate();
                this.Add(value);
            }
            return value.AsTask();
        }
    }


}

/*
 * Stores character items and resolves each item's Item and ItemSeries before storing it. Get gives
 * priority to the current scenario's items, wrapping any match in a new level-1 CharacterItem, and
 * otherwise defers to the base lookup. Set detaches the item from its CharacterBase and resolves
 * Item and ItemSeries in parallel, reusing registered instances or loading them by id. Once both
 * are done it inflates the two effect lists and adds the item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Character;

namespace QuestNotesCommon.DataContainer
{
    public class CharacterItemContainer : DataContainerBase<QuestNotesCommon.Model.Entity.CharacterItem>
    {
        public override QuestNotesCommon.Model.Entity.CharacterItem Get(string id)
        {
            if (UserDataManager.ScenarioData != null)
            {
                var item = UserDataManager.ScenarioData.Items.Find(id);
                if (item != null)
                {
                    // A new wrapper is built on every call and is never stored, so each call
                    // returns a different instance for the same scenario item.
                    return new CharacterItem
                    {
                        Id = id,
                        Item = item,
                        LocalSourceId = id,
                        Level = 1,
                    };
                }
            }

            return base.Get(id);
        }

        public override Task<QuestNotesCommon.Model.Entity.CharacterItem> GetOrLoadAsync(string id)
        {
            var ret = Get(id);
            if (ret != null)
            {
                return ret.AsTask();
            }
            return Load(id, () => UserDataManager.QuestNotesClient.GetCharacterItemTaskAsync(id));
        }

        /// <summary>
        /// An attached series is swapped for an already registered instance with the same Id, or is
        /// registered itself without waiting. With no series attached, a non-empty SeriesId is
        /// loaded.
        /// </summary>
        private Task<Model.Entity.CharacterItem> SetItemSeries(QuestNotesCommon.Model.Entity.CharacterItem value)
        {
            if (value.ItemSeries != null)
            {
                var exists = DataContainerManager.ItemSeriesContainer.Get(value.ItemSeries.Id);
                if (exists != null)
                {
                    value.ItemSeries = exists;
                }
                else
                {
                    DataContainerManager.ItemSeriesContainer.Set(value.ItemSeries);
                }
            }
            else
            {
                var id = value.SeriesId;
                if(!string.IsNullOrEmpty(id))
                {
                    return DataContainerManager.ItemSeriesContainer.GetOrLoadAsync(id)
                        .ContinueWithHandled(p =>
                        {
                            value.ItemSeries = p.Result;
                            return value;
                        });
                }
            }

            return value.AsTask();
        }

        /// <summary>
        /// Resolves Item the same way as the series, except that a missing base id, or a load that
        /// returns null, leaves an empty Item instead of null.
        /// </summary>
        private Task<Model.Entity.CharacterItem> SetItem(QuestNotesCommon.Model.Entity.CharacterItem value)
        {
            if (value.Item != null)
            {
                var exists = DataContainerManager.ItemContainer.Get(value.Item.Id);
                if (exists != null)
                {
                    value.Item = exists;
                }
                else
                {
                    DataContainerManager.ItemContainer.Set(value.Item);
                }
            }
            else
            {
                var id = value.BaseItem;
                if (!string.IsNullOrEmpty(id))
                {
                    // This early return skips the IsLocal replacement below for items loaded by
                    // BaseItem.
                    return DataContainerManager.ItemContainer.GetOrLoadAsync(id)
                        .ContinueWithHandled(p =>
                        {
                            value.Item = p.Result;
                            if (value.Item == null)
                            {
                                value.Item = new Item();
                            }
                            return value;
                        });
                }
                else
                {
                    value.Item = new Item();
                }
            }

            // For local items this overrides whatever was set above with the registered item whose
            // Id is LocalSourceId, or an empty Item if there is none.
            if (value.IsLocal)
            {
                value.Item = DataContainerManager.ItemContainer.Get(value.LocalSourceId);
                if(value.Item == null)
                {
                    value.Item = new Item();
                }
            }

            return value.AsTask();
        }

        public override Task<QuestNotesCommon.Model.Entity.CharacterItem> Set(QuestNotesCommon.Model.Entity.CharacterItem value)
        {
            if(value == null)
            {
                // A null value is passed straight back through AsTask, with no setup and no Add.
                return value.AsTask();
            }

            value.CharacterBase = null;
            
            var taskItem = SetItem(value);
            var taskItemSeries = SetItemSeries(value);

            var tasks = new List<Task> { taskItem, taskItemSeries };

            return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled(p =>
            {
                // The effect lists are inflated only after both Item and ItemSeries have been
                // resolved.
                value.EffectListEquip.Inflate();
                value.EffectListUse.Inflate();
                Add(value);
                return value;
            });
        }
    }
}

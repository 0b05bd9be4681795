/*
 * Serves parties from the base container's cache. A cache miss asks the client for that id through
 * Load. Set stores the value in the same cache.
 */
using System;
using System.Threading.Tasks;

using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;


namespace QuestNotesCommon.DataContainer
{
    public class PartyContainer : DataContainerBase<Party>
    {
        public override Task<Party> GetOrLoadAsync(string id)
        {
            var result = Get(id);

            if( result != null )
            {
                return result.AsTask();
            }

            return Load(id, () =>
            {
                return UserDataManager.QuestNotesClient.GetPartyTaskAsync(id);
            });
        }

        public override Task<Party> Set(Party value)
        {
            Add(value);

            // Returns the stored instance as an already-completed task, so callers await Set the
            // same way as a load.
            return value.AsTask();
        }
    }
}

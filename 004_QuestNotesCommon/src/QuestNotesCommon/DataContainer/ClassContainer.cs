/*
 * Caches character classes, looking in memory, then the local database, then the server. Set
 * writes each class to both the local database and memory.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    public class ClassContainer : DataContainerBase<Class>
    {
        public override Task<Class> GetOrLoadAsync(string id)
        {
            Class characterClass = Get(id);

            if (characterClass != null)
                return characterClass.AsTask();

            // Load merges concurrent requests, and LoadOrRequest calls the server only when the
            // local database has nothing.
            return Load(id, () => LoadOrRequest(id, () => UserDataManager.QuestNotesClient.GetClassTaskAsync(id)));
        }

        public override Task<Class> Set(Class value)
        {
            UserDataManager
                .LocalDatabaseManager
                .Set<Class>(value.Id, value);
            Add(value);

            return value.AsTask();
        }
    }


}

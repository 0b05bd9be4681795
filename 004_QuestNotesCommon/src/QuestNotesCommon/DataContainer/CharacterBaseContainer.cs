/*
 * Resolves and stores character records. A lookup checks the current scenario's characters before
 * the shared cache, and a miss is fetched through the client. Storing a record fills in null
 * collections and strips a leading "$" from the name. It then registers the record's classes,
 * skills, items, player character and equipped items in their own containers, and waits for all of
 * them before caching the record. Ids containing "@" skip LoadOrRequest when fetched and are never
 * written to the local database.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Utility;
namespace QuestNotesCommon.DataContainer
{
    public class CharacterBaseContainer : DataContainerBase<CharacterBase>
    {
        public override CharacterBase Get(string id)
        {
            // A character in the active scenario takes precedence over the shared cache, so a
            // scenario can shadow an id that is also cached globally.
            var scenarioData = UserDataManager.ScenarioData;
            if (scenarioData != null)
            {
                var characterBase = scenarioData.Characters.Find(id);
                if (characterBase != null)
                {
                    return characterBase;
                }
            }
            return base.Get(id);
        }

        public override Task<CharacterBase> GetOrLoadAsync(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                // A null or empty id resolves at once to a completed task holding null, without
                // consulting any cache or the client.
                return default(CharacterBase).AsTask();
            }
            var result = Get(id);
            if (result != null)
            {
                return result.AsTask();
            }
            return Load(id, () =>
            {
                // Ids without "@" go through LoadOrRequest. Ids with "@" call the client directly.
                if (!id.Contains("@"))
                {
                    return LoadOrRequest(id, () => UserDataManager.QuestNotesClient.GetCharacterBaseTaskAsync(id));
                }
                else
                {
                    return UserDataManager.QuestNotesClient.GetCharacterBaseTaskAsync(id);
                }
            });
        }

        public override Task<CharacterBase> Set(CharacterBase characterBase)
        {
            // Drop items are registered one by one, but their tasks are not added to the list
            // awaited below.
            if (characterBase.Drop != null)
            {
                foreach (var drop in characterBase.Drop.WithoutNull())
                {
                    DataContainerManager.CharacterItemContainer.Set(drop.Item);
                }
            }
            else
            {
                characterBase.Drop = new List<Drop>();
            }

            // SetClass iterates this collection, so it must be non-null before that call.
            if (characterBase.CharacterClass == null)
            {
                characterBase.CharacterClass = new ObservableCollection<CharacterClass>();
            }

            // Only one leading "$" is removed, so "$Goblin" becomes "Goblin" and "$$Goblin"
            // becomes "$Goblin".
            if (!string.IsNullOrEmpty(characterBase.Name) && characterBase.Name.StartsWith("$"))
            {
                characterBase.Name = characterBase.Name.Remove(0, "$".Length);
            }

            // The helper methods are iterators, so their null-collection replacements and
            // container calls only run when AddRange enumerates them here.
            var taskList = new List<Task>();
            taskList.AddRange(SetClass(characterBase));
            taskList.AddRange(SetSkillToContainer(characterBase));
            taskList.AddRange(SetItemToContainer(characterBase));
            taskList.Add(SetPlayerCharacter(characterBase));

            taskList.AddRange(LoadEquippedItems(characterBase));

            taskList.AddRange(characterBase.PrepareAIItem());

            // The record is saved and added to this container only after every gathered task
            // finishes, and the returned task yields the same instance that was passed in.
            return UserDataManager.AsyncContext.WhenAll(taskList).ContinueWithHandled(p =>
            {
                if (!characterBase.Id.Contains("@"))
                {
                    UserDataManager.LocalDatabaseManager.Set(characterBase.Id, characterBase);
                }
                Add(characterBase);
                return characterBase;
            });
        }

        private IEnumerable<Task> LoadEquippedItems(CharacterBase characterBase)
        {
            foreach (var itemId in new Equipment(characterBase).GetEquippedItemId())
            {
                yield return DataContainerManager.CharacterItemContainer.GetOrLoadAsync(itemId);
            }
        }

        private Task SetPlayerCharacter(CharacterBase characterBase)
        {
            if (characterBase.PlayerCharacter != null && !string.IsNullOrEmpty(characterBase.PlayerCharacter.Id))
            {
                return DataContainerManager.PlayerCharacterContainer.Set(characterBase.PlayerCharacter);
            }
            return DataContainerManager.PlayerCharacterContainer.GetOrLoadAsync(characterBase.Id)
                .ContinueWithHandled(p =>
            {
                characterBase.PlayerCharacter = p.Result;
                if (characterBase.PlayerCharacter == null)
                {
                    characterBase.PlayerCharacter = new PlayerCharacter()
                    {
                        Id = characterBase.Id,
                        IsAutoGenrated = true
                    };
                    DataContainerManager.PlayerCharacterContainer.Set(characterBase.PlayerCharacter);
                }
            });
        }

        private IEnumerable<Task> SetItemToContainer(CharacterBase characterBase)
        {
            if (characterBase.CharacterItem != null)
            {
                // Null entries are dropped by replacing the collection with a new instance before
                // each item is stored.
                characterBase.CharacterItem = characterBase.CharacterItem.WithoutNull().ToObservableCollection();
                foreach (var characterItem in characterBase.CharacterItem)
                {
                    yield return DataContainerManager.CharacterItemContainer.Set(characterItem);
                }
            }
            else
            {
                characterBase.CharacterItem = new ObservableCollection<CharacterItem>();
            }
        }

        /// <summary>
        /// A class entry with an embedded Class is stored directly. Otherwise the class is loaded
        /// by ClassId and attached to the entry when the load completes.
        /// </summary>
        private IEnumerable<Task> SetClass(CharacterBase characterBase)
        {
            foreach (var classData in characterBase.CharacterClass)
            {
                if (classData.Class != null)
                {
                    yield return DataContainerManager.ClassContainer.Set(classData.Class);
                }
                else
                {
                    yield return DataContainerManager.ClassContainer.GetOrLoadAsync(classData.ClassId)
                        .ContinueWithHandled(p => classData.Class = p.Result);
                }
            }
        }

        private IEnumerable<Task> SetSkillToContainer(CharacterBase characterBase)
        {
            if (characterBase.CharacterSkill != null)
            {
                characterBase.CharacterSkill = characterBase.CharacterSkill.WithoutNull().ToObservableCollection();
                // ToList iterates a snapshot, so the loop runs over a copy of the cleaned
                // collection.
                foreach (var characterSkill in characterBase.CharacterSkill.ToList())
                {
                    yield return DataContainerManager.CharacterSkillContainer.Set(characterSkill);
                }
            }
            else
            {
                characterBase.CharacterSkill = new ObservableCollection<CharacterSkill>();
            }
        }
    }
}

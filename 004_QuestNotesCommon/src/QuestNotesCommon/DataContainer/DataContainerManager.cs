/*
 * Holds the app's single set of entity containers as static properties and routes data to them.
 * InvokeGetCallback stores each arriving entity through Set, chosen by its runtime type, and only
 * then completes the waiting task or runs the callback. This way consumers find the data already
 * cached. GetEffectableData resolves a skill or item id across several containers, and the Clear
 * methods drop character-related caches while keeping skill, item, class and party data.
 */
using QuestNotesCommon.Command;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Utility.DefaultFactory;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    /// <summary>
    /// サーバとの通信データを管理する
    /// </summary>
    public static class DataContainerManager
    {

        public static IDataContainer<PlayerCharacter> PlayerCharacterContainer { get; set; }
        public static IDataContainer<CharacterBase> CharacterBaseContainer { get; set; }
        public static IDataContainer<CharacterSkill> CharacterSkillContainer { get; set; }
        public static IDataContainer<Class> ClassContainer { get; set; }
        public static IDataContainer<CharacterItem> CharacterItemContainer { get; set; }
        public static IDataContainer<ItemSeries> ItemSeriesContainer { get; set; }
        public static IDataContainer<Character> CharacterContainer { get; set; }
        public static IDataContainer<Skill> SkillContainer { get; set; }
        public static IDataContainer<Item> ItemContainer { get; set; }
        public static IDataContainer<Party> PartyContainer { get; set; }
        public static CharacterScenarioContainer CharacterScenarioContainer { get; set; }
        /// <summary>
        /// Runs once before first use, so the containers exist as soon as any member is touched.
        /// </summary>
        static DataContainerManager()
        {
            Iniitalize();
        }

        /// <summary>
        /// Replaces every container with a new empty one, which discards all cached data and any
        /// load tasks tracked by the old instances.
        /// </summary>
        public static void Iniitalize()
        {
            PlayerCharacterContainer = new PlayerCharacterContainer();
            CharacterContainer = new CharacterContainer();
            SkillContainer = new SkillContainer();
            ItemContainer = new ItemContainer();
            ItemSeriesContainer = new ItemSeriesContainer();
            CharacterItemContainer = new CharacterItemContainer();
            CharacterSkillContainer = new CharacterSkillContainer();
            CharacterBaseContainer = new CharacterBaseContainer();
            CharacterScenarioContainer = new CharacterScenarioContainer();
            ClassContainer = new ClassContainer();
            PartyContainer = new PartyContainer();
        }

        /// <summary>
        /// Looks up a skill or item by id for use as an IEffectableData. It tries the owned
        /// character entry first, then the plain definition wrapped in a new temporary owner
        /// object, and returns null when nothing matches.
        /// </summary>
        public static IEffectableData GetEffectableData(string effectableDataId, bool isItem)
        {
            if (!isItem)
            {
                var characterSkill = CharacterSkillContainer.Get(effectableDataId);
                if (characterSkill != null)
                    return characterSkill;

                // The temporary CharacterSkill is returned only if a skill or default skill is
                // found, and it is never stored in a container.
                var characterSkillTemporary = new CharacterSkill();
                var skill = SkillContainer.Get(effectableDataId);
                if (skill != null)
                {
                    characterSkillTemporary.Skill = skill;
                    return characterSkillTemporary;
                }

                // Last fallback for skills: the default factory's skill for ids missing from both
                // containers.
                var skillDefault = DefaultActionFactory.GetDefaultSkill(effectableDataId);
                if (skillDefault != null)
                {
                    characterSkillTemporary.Skill = skillDefault;
                    return characterSkillTemporary;
                }
            }
            else
            {
                var characterItem = CharacterItemContainer.Get(effectableDataId);
                if (characterItem != null)
                    return characterItem;

                var item = ItemContainer.Get(effectableDataId);
                if (item != null)
                    return new CharacterItem
                    {
                        Item = item
                    };
            }

            return null;

        }



        /// <summary>
        /// Clears five of the eleven containers: the three character ones plus character items and
        /// character skills. Skill, item, item series, class, party and scenario data stay.
        /// </summary>
        public static void Clear()
        {
            ClearCharacters();
            CharacterItemContainer.Clear();
            CharacterSkillContainer.Clear();
        }

        public static void ClearCharacters()
        {
            CharacterBaseContainer.Clear();
            PlayerCharacterContainer.Clear();
            CharacterContainer.Clear();
        }

        /// <summary>
        /// Drops one id from the three character containers and does nothing where it is absent.
        /// </summary>
        public static void ClearCharacter(string id)
        {
            CharacterBaseContainer.Delete(id);
            PlayerCharacterContainer.Delete(id);
            CharacterContainer.Delete(id);
        }

        /// <summary>
        /// Removes the cached data of original characters in the current scene that are not in the
        /// same party as the user's character.
        /// </summary>
        public static void ClearPlayerCharactersInBoard()
        {
            foreach (var item in UserDataManager.Scene.GetCharacters().Where(p => p.IsOriginal && !p.IsSamePartyWith(UserDataManager.Character.Id)).Select(p => p.Id))
            {
                CharacterBaseContainer.Delete(item);
                PlayerCharacterContainer.Delete(item);
                CharacterContainer.Delete(item);
            }
        }

        /// <summary>
        /// Picks the container by runtime type in the order listed, so a value that passes more
        /// than one check goes to the first. Null and unknown types yield the completed
        /// TaskUtility.True.
        /// </summary>
        public static Task Set(Object result)
        {
            if (result == null)
                return TaskUtility.True;
            if (result is Character)
                return CharacterContainer.Set(result as Character);
            if (result is CharacterBase)
                return CharacterBaseContainer.Set(result as CharacterBase);
            if (result is CharacterItem)
                return CharacterItemContainer.Set(result as CharacterItem);
            if (result is CharacterSkill)
                return CharacterSkillContainer.Set(result as CharacterSkill);
            if (result is Skill)
                return SkillContainer.Set(result as Skill);
            if (result is Item)
                return ItemContainer.Set(result as Item);
            if (result is ItemSeries)
                return ItemSeriesContainer.Set(result as ItemSeries);
            if (result is CharacterScenario)
                return CharacterScenarioContainer.Set(result as CharacterScenario);
            if (result is Class)
                return ClassContainer.Set(result as Class);
            if (result is Party)
                return PartyContainer.Set(result as Party);
            return TaskUtility.True;
        }
        public static void InvokeGetCallback<T>(T result, object userState) where T : class
        {
            Task task = TaskUtility.True;

            if (result != null)
            {
                // Collections are stored element by element, and the async context waits for all
                // of them together.
                if (result is IEnumerable)
                {
                    var taskList = new List<Task>();
                    foreach (var item in (IEnumerable)result)
                    {
                        taskList.Add(Set(item));
                    }
                    task = UserDataManager.AsyncContext.WhenAll(taskList);
                }
                else
                {
                    task = Set(result);
                }
            }

            // Runs only after all storing has finished. userState may be a completion source, a
            // callback action, both or neither, and anything else is ignored.
            task.ContinueWithHandled(p =>
            {
                //InvokeGetCallbackの前にテーブルコントローラーを構築する必要がある
                if (userState is TaskCompletionSourceExtend<T>)
                {
                    ((TaskCompletionSourceExtend<T>)userState).SetServiceData(result);
                }


                if (userState is Action<T>)
                {
                    var action = userState as Action<T>;
                    // The callback runs on the dispatcher rather than on the thread that finished
                    // storing.
                    UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                    {
                        action(result);
                    });
                }
            });
        }
    }
}

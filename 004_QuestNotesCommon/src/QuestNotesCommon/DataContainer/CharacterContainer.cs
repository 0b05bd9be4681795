/*
 * Resolves and registers characters, filling in each one's board object, base stats, skills, items
 * and party before it is stored. Get searches a fixed order of sources: a placeholder for
 * "@board", the user's party or own characters, the shared dictionary by Id, then by PrivateId,
 * and finally the player's friend characters. GetOrLoadAsync falls back to a client fetch through
 * Load when Get finds nothing. Set first runs SetupCharacter, which starts the base, party and
 * temp-data loads together, and only when all finish puts the character into the dictionary under
 * DicitonaryLocker. Its task completes then for mini characters, or after a revision refresh on
 * the dispatcher for all others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Character;

namespace QuestNotesCommon.DataContainer
{
    public class CharacterContainer : DataContainerBase<QuestNotesCommon.Model.Entity.Character>
    {
        /// <summary>
        /// The first source that matches wins, so a party character with the same Id shadows the
        /// dictionary entry, and the friend lookup is only reached when nothing else matched.
        /// </summary>
        public override QuestNotesCommon.Model.Entity.Character Get(string id)
        {
            lock (DicitonaryLocker)
            {
                if(string.IsNullOrEmpty(id))
                {
                    return null;
                }

                // "@board" builds a fresh placeholder on every call and never stores it, so two
                // calls never return the same instance.
                if(id == "@board")
                {
                    return new Model.Entity.Character()
                    {
                        Id = id,
                        BoardObject = new Model.Entity.BoardObject(),
                        CharacterBase = new Model.Entity.CharacterBase(),
                    };
                }

                if(UserDataManager.Character != null)
                {
                    var party = UserDataManager.Character.GetPartyCharactersOrOwn().Find(id);

                    if(party != null)
                    {
                        return party;
                    }
                }

                if(DataDictionary.ContainsKey(id))
                {
                    return DataDictionary[id];
                }

                //もし同じローカルデータ元IDが登録済みなら、それで置き換え
                var same = DataDictionary.Where(p => p.Value.PrivateId == id).Select(p => p.Value).FirstOrDefault();

                if(same != null)
                {
                    return same;
                }

                if(UserDataManager.Character != null)
                {
                    // This is the last resort and may still return null; it runs only while a user
                    // character is present.
                    return UserDataManager.Character.CharacterBase.PlayerCharacter.GetFriendCharacter(id);
                }

                return null;
            }
        }

        public override Task<QuestNotesCommon.Model.Entity.Character> GetOrLoadAsync(string id)
        {
            // Anything Get resolves, including the "@board" placeholder and friend characters, is
            // returned without contacting the server.
            var ret = Get(id);

            if (ret != null)
            {
                return ret.AsTask();
            }

            return Load(id, () => UserDataManager.QuestNotesClient.GetCharacterTaskAsync(id));
        }

        public override Task<QuestNotesCommon.Model.Entity.Character> Set(QuestNotesCommon.Model.Entity.Character character)
        {
            // A TaskCompletionSource lets the returned task finish only after the character is
            // stored and, for non-mini characters, after RefreshRevision has run.
            var taskSource = new TaskCompletionSource<Model.Entity.Character>();
            SetupCharacter(character).ContinueWithHandled(p =>
            {
                // Every branch of LoadCharacterBase resolves to this same instance, so the
                // character stored here is the one that was just set up.
                AddToDictionary(character);
                if(character.IsMini)
                {
                    taskSource.SetResult(character);
                }
                else
                {
                    // RefreshRevision and SetResult both run on the dispatcher, so code awaiting
                    // Set resumes only after the refresh.
                    UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                    {
                        character.RefreshRevision();
                        taskSource.SetResult(character);
                    });
                }
            });

            return taskSource.Task;
        }

        /// <summary>
        /// Looks the character up among the scenario's characters by LocalSourceId; if there is no
        /// scenario data or no match, it returns a bare CharacterBase whose Id is LocalSourceId.
        /// </summary>
        private CharacterBase GetLocalCharacterOrDefault(QuestNotesCommon.Model.Entity.Character character)
        {
            if(UserDataManager.ScenarioData != null)
            {
                var baseData = UserDataManager.ScenarioData.Characters.Find(character.LocalSourceId);
                if(baseData != null)
                {
                    return baseData;
                }
            }

            return new CharacterBase()
            {
                Id = character.LocalSourceId,
            };
        }
    
        /// <summary>
        /// Replaces the dictionary entry for the character's Id. It copies the new Location onto
        /// whatever Get resolves for that Id, which may be a party or friend instance. It then
        /// drops the old key and takes PrivateId away from another entry that holds the same value,
        /// so that entry no longer answers Get's PrivateId fallback. Finally it moves the previous
        /// board object onto the new entry.
        /// </summary>
        private void AddToDictionary(QuestNotesCommon.Model.Entity.Character character)
        {
            var id = character.Id;
            // The nested Get calls take this lock again; C# lock is re-entrant on the same thread,
            // so this does not deadlock.
            lock (DicitonaryLocker)
            {
                var lastCharacter = Get(id);
                if (lastCharacter != null)
                {
                    // 位置情報は更新する
                    lastCharacter.Location = character.Location;
                }

                // The previously resolved instance is captured before removal so UpdateBoardObject
                // can carry its board object across.
                var oldCharacter = Get(id);
                // The key is removed first so the Add below never meets an existing key.
                if (DataDictionary.ContainsKey(id))
                {
                    DataDictionary.Remove(id);
                }

                if (!string.IsNullOrEmpty(character.PrivateId))
                {
                    var same = DataDictionary.Where(p => p.Value.PrivateId == character.PrivateId).Select(p => p.Value).FirstOrDefault();

                    if (same != null)
                    {
                        same.PrivateId = null;
                    }
                }

                DataDictionary.Add(id, character);

                UpdateBoardObject(oldCharacter);
            }
        }

        /// <summary>
        /// Moves the previous instance's BoardObject onto whatever Get now resolves for that Id and
        /// points the object's Character and DetailData back at the new owner. Nothing happens when
        /// there was no previous instance, when it had no board object, or when Get still returns
        /// that same instance.
        /// </summary>
        private void UpdateBoardObject(Model.Entity.Character lastCharacter)
        {

            if(lastCharacter == null)
            {
                return;
            }

            if(lastCharacter.BoardObject == null)
            {
                return;
            }

            var newData = Get(lastCharacter.Id);
            if(newData == lastCharacter)
            {
                return;
            }

            newData.BoardObject = lastCharacter.BoardObject;
            newData.BoardObject.Character = newData;
            newData.BoardObject.DetailData = newData;
        }

        /// <summary>
        /// Ensures the character has a BoardObject, which is Player for IsOriginal characters and
        /// NonPlayer otherwise, initialises it and a TempData, and wires the two together. It then
        /// runs the base, party and temp-data loads in parallel.
        /// </summary>
        private Task<Model.Entity.Character> SetupCharacter(Model.Entity.Character character)
        {
            var boardObject = character.BoardObject;

            if(boardObject == null)
            {
                boardObject = new Model.Entity.BoardObject();
                if (character.IsOriginal)
                {
                    boardObject.ObjectType = ObjectType.Player;
                }
                else
                {
                    boardObject.ObjectType = ObjectType.NonPlayer;
                }
                character.BoardObject = boardObject;
            }

            // Init runs whether the board object already existed or was just created.
            character.BoardObject.Init();

            if (character.TempData == null)
            {
                character.TempData = new TempData();
            }

            boardObject.DetailData = character;
            boardObject.Id = character.Id;
            boardObject.Character = character;
            // The board object takes the character's Location as it is at setup time.
            boardObject.Location = character.Location;

            var taskCharacter = LoadCharacterBase(character);
            var taskParty = LoadParty(character);
            var taskTempData = character.TempData.Load();

            // Only the base-load result is passed on; the party and temp-data tasks are awaited
            // only so that they complete first.
            return UserDataManager.AsyncContext.WhenAll(new List<Task> { taskCharacter, taskParty, taskTempData })
                .ContinueWith(p => taskCharacter.Result);
        }

        /// <summary>
        /// Has three cases. An attached Party is registered and returned as it is, a PartyId is
        /// loaded through PartyContainer, and with neither the result is null.
        /// </summary>
        private Task<Model.Entity.Party> LoadParty(Model.Entity.Character character)
        {
            if(character.Party == null)
            {
                if(!string.IsNullOrEmpty(character.PartyId))
                {
                    return DataContainerManager.PartyContainer.GetOrLoadAsync(character.PartyId)
                        .ContinueWith(p =>
                        {
                            // The assignment is queued to the dispatcher while the continuation
                            // returns straight away, so character.Party may still be unset when
                            // this task completes.
                            UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                            {
                                character.Party = p.Result;
                            });
                            return p.Result;
                        });    
                }
                else
                {
                    return ((Model.Entity.Party)null).AsTask();
                }
            }
            else
            {
                // Registration with PartyContainer is started but not awaited.
                DataContainerManager.PartyContainer.Set(character.Party);
                return character.Party.AsTask();
            }
        }

        /// <summary>
        /// Base data is chosen in this order of precedence: CharacterSource, a saved Default, an
        /// attached CharacterBase, the local scenario, and finally the server.
        /// </summary>
        private Task<QuestNotesCommon.Model.Entity.Character> LoadCharacterBase(Model.Entity.Character character)
        {
            if(character.CharacterSource != null)
            {
                // Party members and characters with a BaseCharacterId take the source wholesale;
                // all others are level-synced, which keeps their own stats in Default.
                if (character.IsPartyMember || !string.IsNullOrEmpty(character.BaseCharacterId))
                {
                    return LoadFromCharacterSrouce(character);
                }
                else
                {
                    return LoadFromCharacterSrouceForLevelSync(character);
                }
            }

            //Defaultに基礎データが残っていた場合。
            if(character.Default != null)
            {
                return RestoreDefault(character);
            }

            if(character.CharacterBase != null)
            {
                return DataContainerManager.CharacterBaseContainer.Set(character.CharacterBase)
                    .ContinueWithHandled(p => character);
            }

            //CharacterBaseがよくわかんない時。
            //既存キャラの有効なBaseCharacterIdのチェック。
            if(character.IsLocal)
            {
                //ローカル
                var task = GetLocalCharacterOrDefault(character);
                // The local lookup is synchronous, so the character is returned as an already
                // available result.
                character.CharacterBase = task;
                return character.AsTask();
            }
            else
            {
                //サーバー
                var sourceId = character.BaseCharacterId;
                // With no BaseCharacterId the character's own Id is used; for example, an empty
                // BaseCharacterId and an Id of "c1" load base "c1".
                if(string.IsNullOrEmpty(sourceId))
                {
                    sourceId = character.Id;
                }
                var task = DataContainerManager.CharacterBaseContainer.GetOrLoadAsync(sourceId);
                return task.ContinueWithHandled(p =>
                {
                    character.CharacterBase = task.Result;

                    //サーバに基礎データが無い場合
                    if(character.CharacterBase == null)
                    {
                        // A server miss leaves a placeholder CharacterBase and PlayerCharacter,
                        // both carrying the character's own Id, so later code still finds a base.
                        character.CharacterBase = new Model.Entity.CharacterBase
                        {
                            Id = character.Id,
                        };
                        character.CharacterBase.PlayerCharacter = new Model.Entity.PlayerCharacter
                        {
                            Id = character.Id,
                        };
                    }

                    return character;
                });
            }
        }

        /// <summary>
        /// Copies the saved stats and skills back into the current base, then clears Default so the
        /// same snapshot is not restored twice.
        /// </summary>
        private Task<QuestNotesCommon.Model.Entity.Character> RestoreDefault(Model.Entity.Character character)
        {
            var def = character.Default;
            var tasks = LoadFromCharacterBase(character, def, def.CharacterSkill);
            character.Default = null;
            return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled(p => character);
        }

        /// <summary>
        /// On the first sync only, the six current stats and the skills not marked IsTempByEffect
        /// are saved into Default; later syncs keep that first snapshot. The base is then
        /// overwritten with the source's stats and skills.
        /// </summary>
        private Task<QuestNotesCommon.Model.Entity.Character> LoadFromCharacterSrouceForLevelSync(Model.Entity.Character character)
        {
            if(character.Default == null)
            {
                character.Default = new Model.Entity.CharacterBase
                {
                    Strength = character.CharacterBase.Strength,
                    Intelligence = character.CharacterBase.Intelligence,
                    Constitution = character.CharacterBase.Constitution,
                    Dexterity = character.CharacterBase.Dexterity,
                    Agility = character.CharacterBase.Agility,
                    Sense = character.CharacterBase.Sense,
                };
                character.Default.CharacterSkill = character.CharacterBase.CharacterSkill
                    .Where(p => !p.IsTempByEffect)
                    .ToObservableCollection();
            }

            var tasks = LoadFromCharacterBase(character, character.CharacterSource.CharacterBase, character.CharacterSource.CharacterSkills);
            return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled(p => character);
        }

        /// <summary>
        /// Overwrites the six stats in place and swaps in a new skill collection. It starts
        /// registration of each skill and of the base, and returns those tasks for the caller to
        /// await.
        /// </summary>
        private static List<Task> LoadFromCharacterBase(Model.Entity.Character character, CharacterBase source, IEnumerable<CharacterSkill> skillls)
        {
            character.CharacterBase.Strength = source.Strength;
            character.CharacterBase.Intelligence = source.Intelligence;
            character.CharacterBase.Constitution = source.Constitution;
            character.CharacterBase.Dexterity = source.Dexterity;
            character.CharacterBase.Agility = source.Agility;
            character.CharacterBase.Sense = source.Sense;

            character.CharacterBase.CharacterSkill = new System.Collections.ObjectModel.ObservableCollection<CharacterSkill>();
            var tasks = new List<Task>();
            foreach (var skill in skillls)
            {
                character.CharacterBase.CharacterSkill.Add(skill);
                tasks.Add(DataContainerManager.CharacterSkillContainer.Set(skill));
            }

            tasks.Add(DataContainerManager.CharacterBaseContainer.Set(character.CharacterBase));
            return tasks;
        }

        /// <summary>
        /// The character adopts the source's CharacterBase object itself, keeping only the previous
        /// PlayerCharacter, which is null if there was no base. Its items and skills are rebuilt
        /// from the source, and each one is marked BySource and registered.
        /// </summary>
        private Task<QuestNotesCommon.Model.Entity.Character> LoadFromCharacterSrouce(QuestNotesCommon.Model.Entity.Character character)
        {
            PlayerCharacter player = null;

            if (character.CharacterBase != null)
            {
                player = character.CharacterBase.PlayerCharacter;
            }

            var source = character.CharacterSource;

            character.CharacterBase = source.CharacterBase;
            // Because CharacterBase now refers to source.CharacterBase, these changes also apply
            // to the source's base.
            character.CharacterBase.IsPlayerCharacter = true;
            character.CharacterBase.PlayerCharacter = player;

            var tasks = new List<Task>();

            character.CharacterBase.CharacterItem.Clear();
            foreach (var item in source.CharacterItems)
            {
                item.BySource = true;

                character.CharacterBase.CharacterItem.Add(item);
                tasks.Add(DataContainerManager.CharacterItemContainer.Set(item));
            }

            character.CharacterBase.CharacterSkill.Clear();
            foreach (var skill in source.CharacterSkills)
            {
                skill.BySource = true;

                character.CharacterBase.CharacterSkill.Add(skill);
                tasks.Add(DataContainerManager.CharacterSkillContainer.Set(skill));
            }

            // This registers the same object the character now holds as its base.
            tasks.Add(DataContainerManager.CharacterBaseContainer.Set(source.CharacterBase));
            return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled(p => character);
        }
    }
}

/*
 * Keeps a bindable list of party slots in step with the current character's party and turns user
 * actions into party changes. Bind hooks the character's property changes and the party's member
 * collection so that each change rebuilds the slots through SetCurrentParty, and Unbind detaches
 * the same handlers. Invites and kicks are sent as messages. Each returns the task of one shared
 * completion source, which SetCurrentParty completes with true when the rebuilt party arrives, and
 * which Invite completes with false if its message cannot be built. Searched characters come from
 * an OData query over sharable player characters, and one of the results is picked at random.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using Simple.OData.Client;

namespace QuestNotesCommon.ViewModel
{
    public class CreatePartyViewModel : StructuralObjectBase
    {
        /// <summary>
        /// Completion source for the party change in flight. Kick and Invite replace it after
        /// completing any unfinished one with true, and SetCurrentParty completes it with true on
        /// each rebuild. Callers therefore wait until the change comes back through the party
        /// events, not just until the message is sent.
        /// </summary>
        private TaskCompletionSource<bool> _partyUpdateTaskSource;
        /// <summary>
        /// Most ids fetched per search; Load picks one of them at random.
        /// </summary>
        private const int RequestCount = 30;

        [Bindable]
        public ObservableCollection<CharacterBase> Characters { get; set; }

        /// <summary>
        /// Level above 5 and not a master; AddSearchedCharacter applies the same test before
        /// requiring at least 10 money.
        /// </summary>
        public static bool IsRequireInviteCost()
        {
            return UserDataManager.Character.CharacterBase.Level > 5 && !UserDataManager.Character.CharacterBase.IsMaster();
        }

        /// <summary>
        /// True only when at least two ids are stored from the previous party; a single stored id
        /// does not count.
        /// </summary>
        public bool HasPreviousParty
        {
            get
            {
                return UserDataManager.ConfigData.PreviousPartyCharacterIds.Count > 1;
            }
        }

        public CreatePartyViewModel()
        {
            Characters = new ObservableCollection<CharacterBase>();
        }

        /// <summary>
        /// Subscribes to the character's property changes and, if a party already exists, to its
        /// member collection; when Party is still null, Character_PropertyChanged attaches the
        /// collection handler once Party is set.
        /// </summary>
        public void Bind()
        {
            UserDataManager.Character.PropertyChanged += Character_PropertyChanged;
            if (UserDataManager.Character.Party != null)
            {
                UserDataManager.Character.Party.Character.CollectionChanged += Character_CollectionChanged;
            }
        }

        /// <summary>
        /// Re-invites stored previous party members; for a master character, or when another
        /// player's character is already in the party, it returns a completed task and invites no
        /// one.
        /// </summary>
        public Task InvitePreviousOwnPartyIfOtherNotExist()
        {
            if (UserDataManager.Character.CharacterBase.IsMaster())
            {
                return TaskUtility.True;
            }

            if (UserDataManager.Scene.HasOtherPlayerCharacterOnParty())
            {
                return TaskUtility.True;
            }

            var tasks = new List<Task>();
            // Keeps ids owned by this user or with no owner prefix: with UserId "u1", "u1@a" and
            // "a" pass but "u2@a" does not. The current character is skipped, and each invite
            // syncs to the nearest checkpoint level as a non-guest.
            foreach (var id in UserDataManager.ConfigData.PreviousPartyCharacterIds.Where(p => p.StartsWith(UserDataManager.UserId + "@")||!p.Contains("@")))
            {
                if (UserDataManager.Character.Id != id)
                {
                    tasks.Add(this.Invite(id, Level.GetNearestCheckPoint(UserDataManager.Character), false));
                }
            }

            // Each Invite completes the previous pending source with true, so in practice only the
            // last invite in the loop waits for an actual party rebuild.
            return UserDataManager.AsyncContext.WhenAll(tasks);
        }

        public void Unbind()
        {
            UserDataManager.Character.PropertyChanged -= Character_PropertyChanged;
            if (UserDataManager.Character.Party != null)
            {
                UserDataManager.Character.Party.Character.CollectionChanged -= Character_CollectionChanged;
            }
        }

        /// <summary>
        /// Reacts only to the Party property: hooks the new party's member collection if there is
        /// one, then rebuilds the slots.
        /// </summary>
        private void Character_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.IsPropertyOf(Capitalize.With("Party")))
            {
                if (UserDataManager.Character.Party != null)
                {
                    UserDataManager.Character.Party.Character.CollectionChanged += Character_CollectionChanged;
                }

                SetCurrentParty();
            }
        }

        private void Character_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetCurrentParty();
        }

        /// <summary>
        /// Runs the search through TaskUtility.Run and yields one random id among the results whose
        /// Id is not already some slot's PlayerCharacterId, or null when none remain.
        /// </summary>
        private Task<string> Load(CharacterSearchQuery searchQuery)
        {
            return PhoneGapSharpCore.Utility.TaskUtility.Run(() =>
            {

                var client = ODataClientFactory.Create();
                return FilterSearch(client.For<CharacterBase>(), searchQuery)
                    .Top(RequestCount)
                    .Select("Id")
                    .Load<CharacterBase>()
                    .ContinueWithHandled(source =>
                    {
                        var list = source.Result.Where(p => !Characters.Any(p2 => p2.PlayerCharacterId == p.Id)).Select(p => p.Id).ToList();
                        list.Shuffle();
                        return list.FirstOrDefault();
                    });
            }).AsSequence();
        }

        /// <summary>
        /// Filters for sharable player characters that have both AI and AIReaction set and whose
        /// UsedCP is at least the maximum CP for the query level, optionally limited to one role.
        /// </summary>
        private IClientWithCommand FilterSearch(IClientWithCommand<CharacterBase> query, CharacterSearchQuery seachQuery)
        {
            var usedCP = Level.GetMaxCP(seachQuery.Level);

            var filter = new ODataFilterCreator<CharacterBase>();

            filter.AddFilter(p => p.IsPlayerCharacter, true);
            filter.AddFilter(p => p.IsSharable, true);
            filter.AddFilterOperation(p => p.AI, null, ODataOperator.NotEqual);
            filter.AddFilterOperation(p => p.AIReaction, null, ODataOperator.NotEqual);
            filter.AddFilterOperation(p => p.PlayerCharacter.UsedCP, usedCP, ODataOperator.GreaterOrEqual);
            if (!string.IsNullOrEmpty(seachQuery.Role))
            {
                filter.AddFilterOperation(p => p.PlayerCharacter.Role, seachQuery.Role, ODataOperator.Equal);
            }

            query.Filter(filter.ToString());

            // Newest last login first, so the Top limit in Load keeps the most recently active
            // characters.
            query.OrderByDescending("PlayerCharacter/LastLogin");
            if (!string.IsNullOrEmpty(seachQuery.ClassType))
            {
                // The class type is passed as a separate query parameter named class instead of
                // being part of the filter.
                query.Parameters(new Dictionary<string, object>() { { "class", new ODataParam(seachQuery.ClassType) } });
            }
            return query;
        }

        /// <summary>
        /// Sends the kick and returns a task that completes when SetCurrentParty next runs, or with
        /// true early if another Kick or Invite starts first.
        /// </summary>
        private Task Kick(string characterId)
        {
            if (_partyUpdateTaskSource != null && !_partyUpdateTaskSource.Task.IsCompleted)
            {
                _partyUpdateTaskSource.TrySetResult(true);
            }

            _partyUpdateTaskSource = new TaskCompletionSource<bool>();
            UserDataManager.Character.CharacterBase.PlayerCharacter.KickFromParty(characterId, false, true);
            return _partyUpdateTaskSource.Task;
        }

        /// <summary>
        /// Kicks every party entry whose Id equals the current character's id, without waiting for
        /// the returned tasks.
        /// </summary>
        public void Cancel()
        {
            var selfId = UserDataManager.Character.Id;
            var self = UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.Id == selfId);
            foreach (var id in self.Select(p => p.Id))
            {
                Kick(id);
            }
        }

        /// <summary>
        /// Maps a slot index to its party entry by CharacterBase id. Placeholder slots match no
        /// entry and give a false task, and an index outside Characters throws. During a quest only
        /// entries marked IsTemp can be kicked.
        /// </summary>
        public Task RemoveAt(int index)
        {
            var target = Characters[index];
            var currentParty = UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.CharacterBase.Id == target.Id).FirstOrDefault();

            if (currentParty == null)
            {
                return TaskUtility.False;
            }

            if (UserDataManager.IsInQuest() && !currentParty.IsTemp)
            {
                UserDataManager.MainView.LogView.AddMessage("クエスト外で追加したキャラクターをクエスト中に外すことはできません。");

                return TaskUtility.False;
            }

            return Kick(currentParty.Id);
        }

        /// <summary>
        /// An id already shown in a slot logs a message and returns a completed true task, not a
        /// false one.
        /// </summary>
        public Task Add(string characterId, int syncTo = 0, bool isGuest = false)
        {
            if (Characters.Any(p => p.Id == characterId))
            {
                UserDataManager.MainView.LogView.AddMessage("既に追加されています");
                return TaskUtility.True;
            }

            return Invite(characterId, syncTo, isGuest);
        }

        /// <summary>
        /// Placeholder shown in an open slot; the guest variant labels the slot kept for a guest.
        /// </summary>
        private CharacterBase CreateEmptyCharacter(bool isGuest)
        {
            if (isGuest)
            {
                return new CharacterBase()
                {
                    Name = "[なし(ゲスト)]",
                    FaceImage = "",
                };
            }
            else
            {
                return new CharacterBase()
                {
                    Name = "[なし]",
                    FaceImage = "",
                };
            }
        }

        /// <summary>
        /// Rebuilds the slots from scratch, listing original characters before the others and
        /// padding with placeholders.
        /// </summary>
        public void SetCurrentParty()
        {
            this.Characters.Clear();

            if (UserDataManager.Character.CharacterBase.IsMaster())
            {
                foreach (var item in UserDataManager.Character.GetPartyCharactersOrOwn().OrderByDescending(p => p.IsOriginal))
                {
                    Characters.Add(item.CharacterBase);
                }

                // For a master, every member is listed, and placeholders bring the total to four.
                // Alone: Count 1, partyCount 0, so three placeholders are added; with four
                // members, none are.
                var partyCount = Characters.Count - 1;
                for (int i = 0; i < 3 - partyCount; i++)
                {
                    Characters.Add(this.CreateEmptyCharacter(false));
                }
            }
            else
            {
                //オフラインのキャラクターは含めない
                foreach (var item in UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.OperationState == OperationState.Online).OrderByDescending(p => p.IsOriginal))
                {
                    Characters.Add(item.CharacterBase);
                }

                // For others, online members are padded to three slots: two online gives one
                // placeholder, and more than three gives none. The fourth slot holds the first
                // party member that is not online, or a guest placeholder.
                var partyCount = Characters.Count;
                for (int i = 0; i < 3 - partyCount; i++)
                {
                    Characters.Add(this.CreateEmptyCharacter(false));
                }

                //パーティーにいるマスターキャラを追加
                var master = UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.IsPartyMember && p.OperationState != OperationState.Online).FirstOrDefault();
                if (master != null)
                {
                    Characters.Add(master.CharacterBase);
                }
                else
                {
                    Characters.Add(this.CreateEmptyCharacter(true));
                }
            }

            // A rebuild means the party change has arrived, so the pending Kick or Invite task
            // completes.
            if (_partyUpdateTaskSource != null)
            {
                _partyUpdateTaskSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// Checks the invite cost, then searches; on the dispatcher it either shows a not-found
        /// notice or adds the found id as a guest synced to query.SyncTo. The task's result is that
        /// id or null.
        /// </summary>
        public Task AddSearchedCharacter(CharacterSearchQuery query)
        {
            if (UserDataManager.Character.CharacterBase.Level > 5 && !UserDataManager.Character.CharacterBase.IsMaster() && UserDataManager.Character.CharacterBase.PlayerCharacter.Money < 10)
            {
                UserDataManager.MainView.LogView.AddMessage("所持金が足りません。");
                return TaskUtility.False;
            }

            return Load(query).ContinueWithOnDispatcher(p =>
            {
                if (p.Result == null)
                {
                    var message = "適切なキャラクターが見つかりませんでした。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Info);
                    return null;
                }
                else
                {
                    Add(p.Result, query.SyncTo, true);
                    return p.Result;
                }
            });
        }

        private Task Invite(string characterId, int syncTo = 0, bool isGuest = false)
        {
            // The limit of four counts the current character; at the limit it logs a message and
            // returns a completed true task.
            if (UserDataManager.Character.GetPartyCharactersOrOwn().Count() >= 4)
            {
                UserDataManager.MainView.LogView.AddMessage("パーティー参加人数が最大です。");
                return TaskUtility.True;
            }

            if (_partyUpdateTaskSource != null && !_partyUpdateTaskSource.Task.IsCompleted)
            {
                _partyUpdateTaskSource.TrySetResult(true);
            }

            _partyUpdateTaskSource = new TaskCompletionSource<bool>();
            // The local copy lets a failed message build complete this invite's own task with
            // false, even after a later Kick or Invite has replaced the field.
            var inviteTaskSource = _partyUpdateTaskSource;
            InviteMessage.CreateNpcPartyInviteMessage(characterId, syncTo, isGuest).ContinueWithHandled(p =>
            {
                if (p.IsFaulted || p.IsCanceled || p.Result == null)
                {
                    inviteTaskSource.TrySetResult(false);
                    return;
                }

                // On success the message is only sent; the task completes later, from
                // SetCurrentParty.
                UserDataManager.QuestNotesClient.SendMessage(p.Result, false);
            });

            return _partyUpdateTaskSource.Task;
        }
    }
}

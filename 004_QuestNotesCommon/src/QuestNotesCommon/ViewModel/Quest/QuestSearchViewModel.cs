/*
 * Loads scenario lists for a quest search screen (own, pickup, new, ranking and text search) and
 * keeps each in its own observable collection. The new, ranking and search lists are paged: a Load
 * or Search call resets the collection, builds an OData query with filters from a SearchOption,
 * and stores an ODataPage; the matching Next call then fetches one more page and appends it.
 * Before any list is published, the character scenario data for every scenario is loaded, so
 * SetScenarioDatas can set each scenario's image tag. In board mode, IsBoardSearch adds a board
 * parameter and the tag follows the user's favorites instead.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Utility;
using TaskUtility = PhoneGapSharpCore.Utility.TaskUtility;
using QuestNotesCommon.Dependency;

namespace QuestNotesCommon.ViewModel.Quest
{
    public class QuestSearchViewModel : StructuralObjectBase
    {
        /// <summary>
        /// Each page object is created by its Load or Search method; the matching Next method reads
        /// it, so Next must not run before that Load has run once.
        /// </summary>
        ODataPage<Scenario> _newScenarioPage;
        ODataPage<Scenario> _rankingScenarioPage;
        ODataPage<Scenario> _scenarioScenarioPage;

        /// <summary>
        /// Page size passed to every ODataPage; defaults to 20 in the constructor.
        /// </summary>
        public int CountPerPage { get; set; }
        public ObservableCollection<Scenario> NewScenarios { get; set; }
        public ObservableCollection<Scenario> RankingScenarios { get; set; }
        public ObservableCollection<Scenario> SearchScenarios { get; set; }
        public ObservableCollection<Scenario> PickupScenarios { get; set; }
        public ObservableCollection<Scenario> OwnScenarios { get; set; }

        public QuestSearchViewModel()
        {
            CountPerPage = 20;
        }

        public Task<IEnumerable<Scenario>> LoadOwnScenarios(SearchOption option)
        {
            var taskSource = new TaskCompletionSource<IEnumerable<Scenario>>();
            // The callback filters the user's scenarios locally, publishes them, and completes the
            // task only after character data for all of them has loaded.
            UserDataManager.QuestNotesClient.GetScenarioFromUserIdAsync(
                UserDataManager.UserToken,
                UserDataManager.User.Id,
                (IEnumerable<Scenario> p) =>
                {
                    var result = Filter(option, p).ToList();
                    OwnScenarios = result.ToObservableCollection();

                    var taskes = OwnScenarios.Select((scenario) =>
                        DataContainerManager.CharacterScenarioContainer.GetOrLoadAsync(scenario.Id));
                    UserDataManager.AsyncContext.WhenAll(taskes)
                        .ContinueWithHandled((task) =>
                          {
                              SetScenarioDatas(OwnScenarios);
                              taskSource.SetResult(result);
                          });
                });
            return taskSource.Task;
        }

        /// <summary>
        /// Reads PickupScenarios as set by LoadPickupScenarios, so that call must have completed
        /// first; filtering is done in memory, not on the server.
        /// </summary>
        public IEnumerable<Scenario> GetPickupScenarios(SearchOption option)
        {
            var result = PickupScenarios as IEnumerable<Scenario>;
            return Filter(option, result);
        }
        /// <summary>
        /// Applies each SearchOption condition in turn, where None, All or a player count of 0
        /// skips that condition. For example, Type Public with PlayerCount 4 keeps only scenarios
        /// with HasPublic set and RecommendedCharacterCount equal to 4.
        /// </summary>
        static IEnumerable<Scenario> Filter(SearchOption option, IEnumerable<Scenario> result)
        {
            if (option.Type != ScenarioType.All)
            {
                if (option.Type == ScenarioType.Public)
                {
                    result = result.Where((p) => p.HasPublic);
                }
                else if (option.Type == ScenarioType.Multi)
                {
                    result = result.Where((p) => p.ScenarioType == QuestNotesCommon.Model.Entity.ScenarioType.Multi);
                }
                else
                {
                    result = result.Where((p) => p.ScenarioType == QuestNotesCommon.Model.Entity.ScenarioType.Single);
                }
            }
            if (option.RequireTime != RequireTimeType.None)
            {
                result = result.Where((p) => p.RequireTimeType == option.RequireTime);
            }
            if (option.TargetLevel != TargetLevelType.None)
            {
                result = result.Where((p) => p.TargetLevelType == option.TargetLevel);
            }
            if (option.PlayerCount != 0)
            {
                result = result.Where((p) => p.RecommendedCharacterCount == option.PlayerCount);

            }
            return result;
        }

        /// <summary>
        /// When set, queries get a board=true parameter and SetScenarioDatas shows favorites
        /// instead of completion state.
        /// </summary>
        public bool IsBoardSearch { get; set; }

        public Task<List<Scenario>> LoadRankingScenariosNext()
        {
            var taskSource = new TaskCompletionSource<List<Scenario>>();
            // A failed page load is passed on as the task's exception; otherwise the character
            // data is loaded before anything is added, so the list never shows scenarios whose
            // data is missing.
            _rankingScenarioPage.LoadNext().ContinueWithOnDispatcher((p) =>
            {
                if (p.Exception != null)
                {
                    taskSource.SetException(p.Exception);
                    return;
                }
                var scenarios = p.Result;
                // Because scenarios is a List, this binds to the List overload, which also runs
                // SetScenarioDatas once the character data is in.
                LoadCharacterScenarios(scenarios).
                ContinueWithOnDispatcher((p2) =>
                {
                    foreach (var scenario in scenarios)
                    {
                        RankingScenarios.Add(scenario);
                    }
                    taskSource.SetResult(scenarios);
                });
            });
            return taskSource.Task;
        }

        public Task<List<Scenario>> LoadRankingScenarios(RankingType rankingType, SearchOption option)
        {
            // Replaces RankingScenarios with an empty collection, so earlier pages are dropped and
            // LoadRankingScenariosNext appends only to the new list.
            return TaskUtility.Run(() =>
            {
                RankingScenarios = new ObservableCollection<Scenario>();
                var scenarioQuery = ODataClientFactory.Create().For<Scenario>();
                if (IsBoardSearch)
                {
                    scenarioQuery = scenarioQuery.Parameters(new Dictionary<string, object> { { "board", true } }) as Simple.OData.Client.IClientWithCommand<Scenario>;
                }

                // Filters are added before the ordering, and the page keeps the finished query for
                // every later LoadNext.
                scenarioQuery = AddQueryOption(option, scenarioQuery);
                scenarioQuery = AddRankingScenarioQuery(rankingType, scenarioQuery);

                _rankingScenarioPage = new ODataPage<Scenario>(scenarioQuery, CountPerPage);
                return LoadRankingScenariosNext();
            }).AsSequence();
        }

        /// <summary>
        /// Sorts by the chosen play-count column, or by publish date for New, always descending. A
        /// RankingType not listed here leaves the query unsorted.
        /// </summary>
        static Simple.OData.Client.IClientWithCommand<Scenario> AddRankingScenarioQuery(RankingType type, Simple.OData.Client.IClientWithCommand<Scenario> scenarioQuery)
        {
            if (type == RankingType.All)
            {
                scenarioQuery = (Simple.OData.Client.IClientWithCommand<Scenario>)scenarioQuery.OrderByDescending(Capitalize.With("PlayCount"));
            }
            else if (type == RankingType.MonthlyPlayCount)
            {
                scenarioQuery = (Simple.OData.Client.IClientWithCommand<Scenario>)scenarioQuery.OrderByDescending(Capitalize.With("MonthlyPlayCount"));
            }
            else if (type == RankingType.DailyPlayCount)
            {
                scenarioQuery = (Simple.OData.Client.IClientWithCommand<Scenario>)scenarioQuery.OrderByDescending(Capitalize.With("DailyPlayCount"));
            }
            else if (type == RankingType.WeeklyPlayCount)
            {
                scenarioQuery = (Simple.OData.Client.IClientWithCommand<Scenario>)scenarioQuery.OrderByDescending(Capitalize.With("WeeklyPlayCount"));
            }
            else if (type == RankingType.New)
            {
                scenarioQuery = (Simple.OData.Client.IClientWithCommand<Scenario>)scenarioQuery.OrderByDescending(Capitalize.With("PublishDate"));
            }
            return scenarioQuery;
        }
        public Task<List<Scenario>> SearchNext()
        {
            var taskSource = new TaskCompletionSource<List<Scenario>>();
            // Works like LoadRankingScenariosNext but appends to SearchScenarios; needs Search to
            // have created the page first.
            _scenarioScenarioPage.LoadNext().ContinueWithOnDispatcher((p) =>
            {
                if (p.Exception != null)
                {
                    taskSource.SetException(p.Exception);
                    return;
                }
                var scenarios = p.Result;
                LoadCharacterScenarios(scenarios).
                ContinueWithOnDispatcher((p2) =>
                {
                    // Runs after the character data has loaded, because SetScenarioDatas reads
                    // that data from the container.
                    SetScenarioDatas(scenarios);

                    foreach (var scenario in scenarios)
                    {
                        SearchScenarios.Add(scenario);
                    }
                    taskSource.SetResult(scenarios);
                });
            });
            return taskSource.Task;
        }

        /// <summary>
        /// Starts one GetOrLoadAsync per scenario and returns a task that ends when all of them
        /// end; it neither sets tags nor returns the scenarios.
        /// </summary>
        Task LoadCharacterScenarios(IEnumerable<Scenario> sceanrios)
        {
            var tasks = new List<Task>();
            foreach (var scenario in sceanrios)
            {
                var task = DataContainerManager.CharacterScenarioContainer.GetOrLoadAsync(scenario.Id);
                tasks.Add(task);
            }
            return UserDataManager.AsyncContext.WhenAll(tasks);
        }


        public Task<List<Scenario>> Search(SearchQueryType queryType, string text, SearchOption option)
        {
            // Builds a fresh query each call and resets SearchScenarios, so only SearchNext
            // continues an existing search.
            return TaskUtility.Run(() =>
               {
                   SearchScenarios = new ObservableCollection<Scenario>();
                   var scenarioQuery = ODataClientFactory.Create().For<Scenario>();
                   var param = new Dictionary<string, object>();
                   // Keeps only the part before the first "@", so "dragon@tag" is sent as
                   // "dragon"; text with no "@" is sent unchanged.
                   if (text.Contains("@"))
                   {
                       text = text.Remove(text.IndexOf("@"));
                   }
                   // The parameter key is the query type's enum name in lower case, and the text
                   // is wrapped in an ODataParam.
                   param.Add(queryType.ToString().ToLower(), new ODataParam(text));
                   if (IsBoardSearch)
                   {
                       param.Add("board", true);
                   }
                   scenarioQuery = AddQueryOption(option, scenarioQuery);
                   // Parameters are set after the filter, and the cast result is what the page
                   // stores.
                   scenarioQuery = scenarioQuery.Parameters(param) as Simple.OData.Client.IClientWithCommand<Scenario>;

                   _scenarioScenarioPage = new ODataPage<Scenario>(scenarioQuery, CountPerPage);

                   return SearchNext();
               }).AsSequence();
        }

        /// <summary>
        /// Mirrors Filter on the server side but compares enum names as strings. Public adds
        /// HasPublic eq true; any other non-All type adds HasPublic eq false plus Type equal to the
        /// type's name.
        /// </summary>
        Simple.OData.Client.IClientWithCommand<Scenario> AddQueryOption(SearchOption option, Simple.OData.Client.IClientWithCommand<Scenario> scenarioQuery)
        {
            var filterCreater = new ODataFilterCreator<Scenario>();
            if (option.Type != ScenarioType.All)
            {
                if (option.Type == ScenarioType.Public)
                {
                    filterCreater.AddFilter<bool>((p) => p.HasPublic, true);
                }
                else
                {
                    filterCreater.AddFilter<bool>((p) => p.HasPublic, false);

                    filterCreater.AddFilter<string>((p) => p.Type, option.Type.ToString());
                }
            }

            if (option.TargetLevel != TargetLevelType.None)
            {
                filterCreater.AddFilter<string>((p) => p.Target, option.TargetLevel.ToString());
            }
            if (option.RequireTime != RequireTimeType.None)
            {
                filterCreater.AddFilter<string>((p) => p.RequireTime, option.RequireTime.ToString());
            }
            if (option.PlayerCount != 0)
            {
                filterCreater.AddFilter<int>((p) => p.RecommendedCharacterCount, option.PlayerCount);
            }

            // The built filter string is applied to scenarioQuery, and that same object is
            // returned.
            scenarioQuery.Filter(filterCreater.ToString());
            return scenarioQuery;
        }

        public Task<List<Scenario>> LoadNewScenariosNext()
        {
            var taskSource = new TaskCompletionSource<List<Scenario>>();

            // Same pattern as SearchNext, appending to NewScenarios; needs LoadNewScenarios to
            // have created the page.
            _newScenarioPage.LoadNext().ContinueWithOnDispatcher((p) =>
            {
                if (p.Exception != null)
                {
                    taskSource.SetException(p.Exception);
                    return;
                }
                var scenarios = p.Result;
                LoadCharacterScenarios(scenarios).
                ContinueWithOnDispatcher((p2) =>
                {
                    SetScenarioDatas(scenarios);
                    foreach (var scenario in scenarios)
                    {
                        NewScenarios.Add(scenario);
                    }
                    taskSource.SetResult(scenarios);
                });
            });
            return taskSource.Task;
        }

        public Task<List<Scenario>> LoadNewScenarios(SearchOption option)
        {
            return TaskUtility.Run(() =>
               {
                   NewScenarios = new ObservableCollection<Scenario>();
                   var scenarioQuery = ODataClientFactory.Create().For<Scenario>();
                   if (IsBoardSearch)
                   {
                       scenarioQuery = scenarioQuery.Parameters(new Dictionary<string, object> { { "board", true } }) as Simple.OData.Client.IClientWithCommand<Scenario>;
                   }

                   scenarioQuery = AddQueryOption(option, scenarioQuery);

                   // Newest first by PublishDate; this sorted query, not scenarioQuery, is what
                   // the page uses.
                   var newQuery = scenarioQuery.OrderByDescending(Capitalize.With("PublishDate"));

                   _newScenarioPage = new ODataPage<Scenario>(newQuery, CountPerPage);

                   return LoadNewScenariosNext();
               }).AsSequence();
        }

        /// <summary>
        /// Chosen for List arguments: waits for all character data, sets image tags on the
        /// dispatcher, then returns the same list.
        /// </summary>
        Task<List<Scenario>> LoadCharacterScenarios(List<Scenario> scenarios)
        {
            var taskSource = new TaskCompletionSource<List<Scenario>>();
            var taskes = new List<Task>();

            foreach (var scenario in scenarios)
            {
                taskes.Add(DataContainerManager.CharacterScenarioContainer.GetOrLoadAsync(scenario.Id));
            }
            UserDataManager.AsyncContext.WhenAll(taskes)
            .ContinueWithOnDispatcher((p) =>
            {
                SetScenarioDatas(scenarios);
                taskSource.SetResult(scenarios);
            });

            return taskSource.Task;
        }

        public Task<List<Scenario>> LoadPickupScenarios()
        {
            var taskSource = new TaskCompletionSource<List<Scenario>>();

            // The URL carries the current character's id, so a character must be selected before
            // this runs.
            var client = DependencyUtility.Current.CreateWebClient();

            var pickupUrl = UriUtility.CreateOrDefault("https://www.scenario-hub.example/Api/GetPickup.ashx?characterId=" + UserDataManager.Character.Id);

            // The cache-busting URI is derived from the last login, so repeated calls within one
            // login may get the same cached response.
            client.DownloadTaskAsync(pickupUrl.GetNoCachUriFromLastLogin().ToUrlString()).ContinueWithHandled((result) =>
            {
                // Download failures go to the task as an exception and leave PickupScenarios
                // unchanged.
                if (result.Exception != null)
                {
                    taskSource.SetException(result.Exception);
                    return;
                }
                var scenarios = SerializeUtility.DeserializeList<Scenario>(result.Result);
                LoadCharacterScenarios(scenarios).ContinueWithOnDispatcher((p) =>
                    {
                        // PickupScenarios is replaced only after the character data has loaded, so
                        // GetPickupScenarios never sees a half-prepared list.
                        PickupScenarios = scenarios.ToObservableCollection();
                        taskSource.SetResult(scenarios);
                    });
            });

            return taskSource.Task;
        }

        /// <summary>
        /// Sets IsVisibleImageTag on each scenario in place. In board mode it is true when any
        /// favorite's Url equals the scenario Id.
        /// </summary>
        void SetScenarioDatas(IEnumerable<Scenario> scenarios)
        {
            foreach (var item in scenarios)
            {
                if (IsBoardSearch)
                {
                    var favori = UserDataManager.User.Favorite.Where((p) => p.Url == item.Id).FirstOrDefault();
                    item.IsVisibleImageTag = favori != null;
                    continue;
                }

                // Outside board mode the tag shows whether the character completed the scenario;
                // with no character scenario record the tag keeps its value.
                var cs = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(item.Id);
                if (cs != null)
                {
                    item.IsVisibleImageTag = cs.IsCompleted;
                }
            }
        }
    }
}

/*
 * The search window's view model, extending QuestSearchViewModel with filter properties and a
 * bindable CurrentScenarios list. Load clears the list and fetches the first page from a source
 * chosen by SearchType. LoadNext fetches the following page for the same type. Both record the
 * fetch in _currentTask and continue into LoadCharacterScenarios, which discards a fetch that has
 * since been replaced, pairs each Scenario with its stored CharacterScenario and appends the
 * results. Filters are read when a fetch starts, so change them before calling Load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel.Quest;

namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    using ScenarioType = QuestNotesCommon.ViewModel.Quest.ScenarioType;

    public class QuestSearchWindowViewModel : QuestSearchViewModel
    {
        #region プロパティ

        /// <summary>
        /// The most recently started fetch. Continuations compare their own task with it to drop
        /// stale results.
        /// </summary>
        private Task<List<Scenario>> _currentTask;

        [DataMember]
        public ScenarioType ScenarioType
        {
            get { return ScenarioTypeField; }
            set
            {
                if (ScenarioTypeField != value)
                {
                    ScenarioTypeField = value;
                    RaisePropertyChanged(Capitalize.With("ScenarioType"));
                }
            }
        }

        [Bindable]
        public RequireTimeType RequireTimeType { get; set; }

        [Bindable]
        public TargetLevelType TargetLevelType { get; set; }

        [Bindable]
        public RankingType RankingType { get; set; }

        [Bindable]
        public PlayerCountType PlayerCountType { get; set; }

        private ScenarioType ScenarioTypeField;

        [Bindable]
        public SearchType SearchType
        {
            get { return SearchTypeField; }
            set
            {
                if (SearchTypeField != value)
                {
                    SearchTypeField = value;
                    RaisePropertyChanged(Capitalize.With("SearchType"));
                }
            }
        }

        private SearchType SearchTypeField;

        [DataMember]
        public string Query { get; set; }

        #endregion

        #region CurrentScenarios

        private ObservableCollection<CharacterScenario> _currentScenarios;

        [DataMember]
        public ObservableCollection<CharacterScenario> CurrentScenarios
        {
            get
            {
                return _currentScenarios;
            }

            set
            {
                if (_currentScenarios != value)
                {
                    _currentScenarios = value;
                    RaisePropertyChanged(Capitalize.With("CurrentScenarios"));
                }
            }
        }

        #endregion

        public QuestSearchWindowViewModel()
        {
            // Starting state: the pickup list, newest-first ranking order, an empty query and
            // pages of 10.
            RequireTimeType = RequireTimeType.Infinity;
            TargetLevelType = TargetLevelType.NoConstraint;
            SearchType = SearchType.Pickup;
            RankingType = RankingType.New;
            Query = "";
            CurrentScenarios = new ObservableCollection<CharacterScenario>();

            CountPerPage = 10;
        }

        public Task<List<CharacterScenario>> Load()
        {
            // Load clears before fetching so that a new search replaces the list. LoadNext does
            // not clear, so it appends.
            CurrentScenarios.Clear();
            var task = LoadSource();
            // Assigned before the continuation is attached. A later Load or LoadNext overwrites
            // it, which marks this fetch as stale.
            _currentTask = task;
            // The local task is captured so the continuation can check whether it is still the
            // current fetch when it completes.
            return _currentTask.ContinueWith( p => LoadCharacterScenarios( task, p));
        }

        Task<List<Scenario>> LoadSource()
        {
            // New and Ranking use the filter options and Pickup ignores them. Session maps each
            // session to its Scenario. Any other type runs a query search with Query.
            if( SearchType == SearchType.New)
            {
                return LoadNewScenarios( GetSearchOption());
            }
            else if( SearchType == SearchType.Pickup)
            {
                return LoadPickupScenarios();
            }
            else if( SearchType == SearchType.Ranking)
            {
                return LoadRankingScenarios( RankingType, GetSearchOption());
            }
            else if (SearchType == SearchType.Session)
            {
                // A fresh SessionSearchViewModel is created for every session load.
                return new SessionSearchViewModel().Load().ContinueWith(p => p.Result.Select(session => session.Scenario).ToList());
            }
            
            return Search( GetQueryTypeFrom( SearchType), Query, GetSearchOption());
        }

        SearchOption GetSearchOption()
        {
            // Built from the current filter properties at the moment it is called. PlayerCount is
            // sent as the enum's integer value.
            return new SearchOption
            {
                TargetLevel = TargetLevelType,
                PlayerCount = (int)PlayerCountType,
                RequireTime = RequireTimeType,
                Type = ScenarioType
            };
        }

        /// <summary>
        /// TagSearch and OwnerSearch map to their own query types. Every other SearchType falls
        /// back to QuestSearch.
        /// </summary>
        SearchQueryType GetQueryTypeFrom( SearchType type)
        {
            if( type == SearchType.TagSearch)
            {
                return SearchQueryType.TagSearch;
            }
            if (type == SearchType.OwnerSearch)
            {
                return SearchQueryType.OwnerSearch;
            }
            return SearchQueryType.QuestSearch;
        }

        public Task<List<CharacterScenario>> LoadNext()
        {
            var task = LoadSourceNext();
            _currentTask = task;
            return _currentTask.ContinueWith( p => LoadCharacterScenarios( task, p));
        }

        /// <summary>
        /// task is the fetch captured at start, and p is the same task once completed. Example:
        /// Load A, then Load B before A finishes. A's continuation sees _currentTask equal to B,
        /// returns an empty list and leaves CurrentScenarios to B.
        /// </summary>
        List<CharacterScenario> LoadCharacterScenarios(Task<List<Scenario>> task, Task<List<Scenario>> p)
        {
            if (task != _currentTask)
            {
                return new List<CharacterScenario>();
            }
            // Reading p.Result rethrows a failed fetch here as an AggregateException. The Select
            // is lazy and is enumerated twice, by the foreach and by ToList. Scenarios with no
            // stored entry therefore get a separate new CharacterScenario in each pass.
            var scenarios = p.Result.Select(scenario =>
            {
                var result = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(scenario.Id);
                if (result == null)
                {
                    result = new CharacterScenario();
                }
                // The freshly fetched Scenario overwrites the one on the stored CharacterScenario
                // object.
                result.Scenario = scenario;
                return result;
            });
            // bind the list
            foreach (var scenario in scenarios)
            {
                CurrentScenarios.Add(scenario);
            }
            return scenarios.ToList();
        }

        Task<List<Scenario>> LoadSourceNext()
        {
            // Pickup and Session have no further pages, so they return an already completed empty
            // list and LoadNext adds nothing. New and Ranking use their own next-page calls, and
            // the rest use SearchNext.
            if (SearchType == SearchType.New)
            {
                return LoadNewScenariosNext();
            }
            else if (SearchType == SearchType.Pickup || SearchType == SearchType.Session)
            {
                return TaskUtility.AsTask(new List<Scenario>());
            }
            else if (SearchType == SearchType.Ranking)
            {
                return LoadRankingScenariosNext();
            }
            return SearchNext();
        }
    }
}

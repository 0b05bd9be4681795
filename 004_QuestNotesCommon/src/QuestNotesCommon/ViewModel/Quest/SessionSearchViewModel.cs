/*
 * Pages through rooms flagged as sessions and pairs each room with its scenario to build Session
 * rows. Load must run first, because it resets Sessions and creates the page cursor that each
 * LoadNext call advances. LoadNext fetches one page and requests the scenarios for all of its
 * rooms together. It then appends that page's sessions to Sessions and returns them. A failure or
 * cancellation at either stage ends the returned task the same way, and nothing is appended.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Simple.OData.Client;

using QuestNotesCommon.Extend;

using QuestNotesCommon.Manager;

using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using System.Linq;
using PhoneGapSharpCore.Utility;

using PhoneGapSharpCore;


namespace QuestNotesCommon.ViewModel.Quest
{
    public class SessionSearchViewModel
    {
        private const int CountPerPage = 20;
        
        public ObservableCollection<Session> Sessions { get; set; }

        private ODataPage<Room> _sessionPage;

        public Task<List<Session>> Load()
        {
            return TaskUtility.Run(() =>
            {
                this.Sessions = new ObservableCollection<Session>();

                IClientWithCommand<Room> client = ODataClientFactory.Create().For<Room>();                
                // Only rooms whose IsSession is true are requested, 20 per page.
                client = client.FilterDeepEqual(Capitalize.With("IsSession"), true);
                this._sessionPage = new ODataPage<Room>(client, CountPerPage);

                return LoadNext();
            }).AsSequence();
        }

        public Task<List<Session>> LoadNext()
        {
            var taskSrouce = new TaskCompletionSource<List<Session>>();

            this._sessionPage.LoadNext().ContinueWithOnDispatcher(p =>
            {
                if (p.IsFaulted || p.IsCanceled)
                {
                    // The page's cancellation or inner exceptions are carried over to the task
                    // that callers await.
                    if (p.IsCanceled) taskSrouce.SetCanceled(); else taskSrouce.SetException(p.Exception.InnerExceptions);
                    return null;
                }
                var rooms = p.Result;
                var tasks = rooms.Select(room => UserDataManager.QuestNotesClient.GetScenarioTaskAsync(room.Id)).ToList();
                
                UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithOnDispatcher(result =>
                {
                    // The first failed or canceled scenario request decides the outcome, and the
                    // results of all other requests are dropped.
                    var failed = tasks.FirstOrDefault(t => t.IsFaulted || t.IsCanceled);
                    if (failed != null)
                    {
                        if (failed.IsCanceled) taskSrouce.SetCanceled(); else taskSrouce.SetException(failed.Exception.InnerExceptions);
                        return;
                    }
                    var scenarios = tasks.Select(scenairoTasks => scenairoTasks.Result);
                    var sessions = rooms.Select(room =>
                    {
                        // Scenarios are matched to rooms by equal Id, so a room with no matching
                        // scenario gets a null Scenario.
                        var scenario = scenarios.FirstOrDefault(s => s.Id == room.Id);
                        return new Session { Scenario = scenario, Room = room };
                    }).ToList();
                    foreach (var s in sessions)
                    {
                        this.Sessions.Add(s);
                    }
                    taskSrouce.SetResult(sessions.ToList());
                });
                // Callers never see this value. They await taskSrouce.Task, which completes only
                // inside the inner continuation.
                return p.Result;
            });

            return taskSrouce.Task;
        }
    }
}

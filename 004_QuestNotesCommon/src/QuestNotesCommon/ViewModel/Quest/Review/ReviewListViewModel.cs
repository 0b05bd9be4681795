/*
 * Loads reviews from the OData service, filtered either by scenario id or by the Name field,
 * newest first. The results go into the bindable Reviews collection. Reviews raises a change
 * notice only when a different collection instance is assigned.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using Simple.OData.Client;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.ViewModel.Quest.Review
{
    public class ReviewListViewModel : StructuralObjectBase
    {
        private ObservableCollection<Model.Entity.Review> ReviewsField;
        [Bindable]
        public ObservableCollection<Model.Entity.Review> Reviews
        {
            get { return this.ReviewsField; }
            set
            {
                if (this.ReviewsField != value)
                {
                    this.ReviewsField = value;this.RaisePropertyChanged("Reviews".With());
                }
            }
        }

        public ReviewListViewModel()
        {
            Reviews = new ObservableCollection<Model.Entity.Review>();
        }

        /// <summary>
        /// Both entry points run Load through TaskUtility and AsSequence. They differ only in which
        /// field is filtered.
        /// </summary>
        public Task<List<Model.Entity.Review>> LoadByUserId(string userId)
        {
            return TaskUtility.Run(() => Load(userId, false)).AsSequence();
        }
        public Task<List<Model.Entity.Review>> LoadByScenarioId(string scenarioId)
        {
            return TaskUtility.Run(() => Load(scenarioId, true)).AsSequence();
        }

        private Task<List<Model.Entity.Review>> Load(string id, bool isScenario)
        {
            IClientWithCommand<Model.Entity.Review> client = ODataClientFactory.Create().For<Model.Entity.Review>();

            if (isScenario)
                client = client.FilterDeepEqual("ScenarioId".With(), id);
            else
                client = client.FilterDeepEqual("Name".With(), id);

            // A failed query yields an empty list and leaves Reviews as it was. On success,
            // Reviews is replaced by a new collection built from the result, and the same list is
            // returned.
            return client.OrderByDescending("Date".With()).Load().ContinueWithHandled(p =>
            {
                if (p.Exception != null) return new List<Model.Entity.Review>();
                Reviews = p.Result.ToObservableCollection();
                return p.Result;
            });
        }
    }
}

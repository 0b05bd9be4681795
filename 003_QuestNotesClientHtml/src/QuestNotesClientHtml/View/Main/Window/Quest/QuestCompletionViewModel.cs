/*
 * The view model for the completion dialog. OnLoading looks up the character's current scenario,
 * clears it, and fills Rewards only when that scenario is not completed. Replacing Rewards raises
 * a change notification, so the bound reward list refreshes.
 */
namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Json;
    using QuestNotesCommon.DataContainer;
    using QuestNotesCommon.Extend;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Scenario;
    using System.Collections.ObjectModel;

    public class QuestCompletionViewModel : StructuralObjectBase
    {
        private ObservableCollection<RewardData> RewardsField;

        public QuestCompletionViewModel()
        {
            // Rewards starts as an empty collection, so bindings see an empty list rather than
            // null before OnLoading runs.
            this.Rewards = new ObservableCollection<RewardData>();
        }

        public void OnLoading()
        {
            this.CharacterScenario = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId);
            this.CharacterScenario.Clear();
            // For a completed scenario, Rewards stays as the empty collection created in the
            // constructor.
            if (!this.CharacterScenario.IsCompleted)
            {
                this.SetRewards();
            }
        }

        public void SetRewards()
        {
            this.Rewards = this.CharacterScenario.GetRewards().ToObservableCollection<RewardData>();
        }

        [Bindable]
        public CharacterScenario CharacterScenario { get; set; }

        [Bindable]
        public ObservableCollection<RewardData> Rewards
        {
            get
            {
                return this.RewardsField;
            }
            set
            {
                // Assigning the same instance raises no notification. A different instance always
                // raises one, even if its contents are equal.
                if (this.RewardsField != value)
                {
                    this.RewardsField = value;
                    base.RaisePropertyChanged(Capitalize.With("Rewards"));
                }
            }
        }
    }
}

/*
 * Loader that takes the scenario text from a snapshot redirect address with the value as its id
 * query. It also marks the loaded scenario as edited before Loaded fires, undoing the reset done
 * earlier in OnLoadSuccessed.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Service.ScenarioLoader
{
    public class SnapshotScenarioLoader : DefaultScenarioLoader
    {
        protected override Task<string> LoadData(string value)
        {
            return DependencyUtility.Current.CreateWebClient()
                .DownloadTaskAsync("https://www.snapshot-host.example/SnapshotRedirect.aspx?id=" + value);
        }

        protected override void OnLoaded(Scenario.ScenarioData scenarioData, CharacterScenario characterScenario)
        {
            // Set after the base load has cleared the flag, so listeners of Loaded see the
            // snapshot as edited.
            scenarioData.IsEdited = true;
            base.OnLoaded(scenarioData, characterScenario);
        }
    }
}

/*
 * Loader that fetches scenario data by name from a fixed storage location and asks the service for
 * the matching character scenario with the active flag set. After loading, the server scenario's
 * Id replaces the Id in the loaded data.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Service.ScenarioLoader
{
    /// <summary>
    /// 常用設定をしたデフォルトのローダ
    /// </summary>
    public class DefaultScenarioLoader : ScenarioLoaderBase
    {
        protected override void OnLoaded(ScenarioData scenarioData, CharacterScenario characterScenario)
        {
            // Overwritten before base.OnLoaded runs, so the base handler sees the server's
            // scenario Id.
            scenarioData.Id = characterScenario.Scenario.Id;
            base.OnLoaded(scenarioData, characterScenario);
        }

        protected override Task<string> LoadData(string value)
        {
            // value is inserted unescaped as the final path segment of the fixed storage address.
            var url = string.Format("https://storage.notes-app.example/scenario/{0}", value);
            return DependencyUtility.Current.CreateWebClient().DownloadTaskAsync(UriUtility.GetNoCacheUrl(url));
        }

        protected override Task<CharacterScenario> LoadCharacterScenario(string value)
        {
            return UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(UserDataManager.UserToken, value, true);
        }
    }
}

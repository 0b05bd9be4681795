/*
 * Loader for scenario data that was saved earlier as serialized text, so no download is needed.
 * The same value serves twice: once as the data itself and once, after deserializing, to read the
 * scenario Id used to fetch the character scenario. After loading, the data and its boards are
 * marked as edited.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Service.ScenarioLoader
{
    /// <summary>
    /// 保存しているﾃﾞｰﾀを読み込むローダ
    /// </summary>
    public class SerializedScenarioLoader : ScenarioLoaderBase
    {
        /// <summary>
        /// The saved text is the data, so it is returned at once as an already completed task.
        /// </summary>
        protected override Task<string> LoadData(string value)
        {
            TaskCompletionSource<string> taskCompletionSource = new TaskCompletionSource<string>();
            taskCompletionSource.SetResult(value);
            return taskCompletionSource.Task;
        }

        protected override Task<CharacterScenario> LoadCharacterScenario(string value)
        {
            // value must be a serialized ScenarioData. Only its Id is used here, to fetch the
            // active character scenario.
            var scenario = SerializeUtility.Deserialize<ScenarioData>(value);
            return UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(UserDataManager.UserToken, scenario.Id, true);
        }

        protected override void OnLoaded(ScenarioData scenarioData, CharacterScenario characterScenario)
        {
            // すでに編集したものを扱うので
            scenarioData.IsEdited = true;
            // The boards marked here come from the shared UserDataManager.ScenarioData, not from
            // the scenarioData argument.
            foreach (var boardData in UserDataManager.ScenarioData.BoardDataList)
            {
                boardData.IsEdited = true;
            }

            base.OnLoaded(scenarioData, characterScenario);
        }
    }
}

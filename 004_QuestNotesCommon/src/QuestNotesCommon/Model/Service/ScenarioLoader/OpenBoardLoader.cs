/*
 * Loader for open-board scenarios, where value is a URL that may carry a query string. The
 * constructor sets IsLoadingAsOpenBoard for the base loader. The data is downloaded from the URL
 * after it passes through the UriUtility helpers. The character scenario is requested with the
 * query string removed and with the active flag set to false.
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
    /// オープンボード用の読み込み ハンドラ
    /// </summary>
    public class OpenBoardLoader : ScenarioLoaderBase
    {
        public OpenBoardLoader()
            : base()
        {
            IsLoadingAsOpenBoard = true;
        }

        /// <summary>
        /// Cuts the string at the first "?". For example, "a/b?c=1" becomes "a/b". A string without
        /// "?" is returned unchanged, and a null url throws at Contains.
        /// </summary>
        protected string GetNonQueryUrl(string url)
        {
            var result = url;
            // "?" が呪文に入っていないことを前提とする
            if (url.Contains("?"))
            {
                result = url.Remove(url.IndexOf("?"));
            }

            return result;
        }

        protected override void OnLoaded(ScenarioData scenarioData, CharacterScenario characterScenario)
        {
            scenarioData.Id = characterScenario.Scenario.Id;
            base.OnLoaded(scenarioData, characterScenario);
        }

        protected override Task<string> LoadData(string value)
        {
            // value goes through three steps: CreateOrDefault turns it into a Uri,
            // GetNoCachUriFromLastLogin adjusts it, and ToUrlString turns it back into a string
            // before the download.
            var url = UriUtility.ToUrlString(UriUtility.GetNoCachUriFromLastLogin(UriUtility.CreateOrDefault(value)));

            return DependencyUtility.Current.CreateWebClient().DownloadTaskAsync(url);
        }

        protected override Task<CharacterScenario> LoadCharacterScenario(string value)
        {
            // The scenario is looked up by the URL without its query, so the same board reached
            // with different query strings resolves to one scenario.
            var noneQuerystring = GetNonQueryUrl(value);
            Task<CharacterScenario> task = null;

            // ログインしているならシナリオの取得（ログイン前では服装などが取れないので）
            if (UserDataManager.User != null)
            {
                task = UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(UserDataManager.UserToken, noneQuerystring, false);
            }

            // Stays null when no user is logged in, so callers get a null task instead of a
            // pending one.
            return task;
        }
    }
}

using System.Threading;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class StartTests
    {
        [Fact]
        public void OnceThePageHasLoadedItsAssetsTheLoginViewShowsTheStoredUserId()
        {
            var page = ClientHost.Start();
            UserDataManager.StorageManager.Save("userId", "stored-player");

            page.Call("OnLoaded 800 1280");
            page.Call("OnAssetLoaded");

            page.WaitForScript("buttonLogin", "divSwitch");
            page.WaitForScript("PhoneGapSharp.Binder.bind", "\\\"UserId\\\":\\\"stored-player\\\"");
            page.WaitForScript("<div id=\\\"c", "News");
            // the version check has no server to ask yet: its failure (and the login view reading it) ends here, not in a later test
            SpinWait.SpinUntil(() => page.Errors.Count >= 2, 5000);
        }
    }
}

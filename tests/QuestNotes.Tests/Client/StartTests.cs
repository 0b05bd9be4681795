/*
 * Drives a freshly started client page through the same console calls the page itself would make,
 * then waits for the scripts the program sends back. The first test stores a user id before
 * loading and checks that the login view binds it. The second clears the stored credentials, takes
 * the new-player path through the terms dialog, and checks that a 12-character id is both stored
 * and used as the logged-in user.
 */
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
            // The id is saved before OnLoaded, because the login view is expected to pick it up
            // from storage once loading has run.
            UserDataManager.StorageManager.Save("userId", "stored-player");

            page.Call("OnLoaded 800 1280");
            page.Call("OnAssetLoaded");

            page.WaitForScript("buttonLogin", "divSwitch");
            page.WaitForScript("PhoneGapSharp.Binder.bind", "\\\"UserId\\\":\\\"stored-player\\\"");
            page.WaitForScript("<div id=\\\"c", "News");
            page.WaitForScript("_content').html('", "&nbsp;GMT<br />");
            Assert.Empty(page.Errors);
        }

        [Fact]
        public void ANewPlayerAcceptsTheTermsRegistersAtOneTapAndLogsInAsThatUser()
        {
            var page = ClientHost.Start();
            // Both credentials are removed so that no stored user is found and the start button
            // leads to registration.
            UserDataManager.StorageManager.Delete("userId");
            UserDataManager.StorageManager.Delete("password");
            page.Call(page.ShowLoginView() + ".divStart.OnClicked");
            var term = page.ControlId("buttonOKWithAccept");
            page.Call(term + ".checkbox.OnChecked");
            // The program reads the checkbox state from the page as a task; answering "true" here
            // is what lets the OK button go ahead.
            page.AnswerTask("checkbox').prop('checked')", "true");
            page.Call(term + ".buttonOKWithAccept.OnClicked");

            page.WaitForScript("Loading Characters...");
            var userId = UserDataManager.StorageManager.Load("userId");
            // A registered id that reaches storage is 12 characters long and matches the logged-in
            // user.
            Assert.Equal(12, userId.Length);
            Assert.Equal(userId, UserDataManager.User.Id);
            // The character list is bound with ids made from the user id plus "@0", for example
            // "abc123def456@0".
            page.WaitForScript("bindc", "Characters", "\\\"Id\\\":\\\"" + userId + "@0\\\"");
            Assert.Empty(page.Errors);
        }
    }
}

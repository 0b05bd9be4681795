/*
 * Drives the client's config panel end to end through a console web view and checks the results
 * against local storage and the game server. Each test starts a fresh client with
 * ClientHost.Start, enters the square as a new player with a unique name, opens the config from
 * the footer menu and switches to a tab by index. It then clicks controls and supplies the values
 * the page reads. Server state is read back with GetUser, which blocks on the client's callback
 * API, and with Authenticate, which posts to the server's authentication endpoint.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The config panel (the footer's 設定): its settings kept on the phone, the block list, the account, the feedback
    /// and the way back to the title.
    /// </summary>
    public class ConfigTests
    {
        [Fact]
        public void ASettingChangedInTheConfigIsStillThereAfterARestart()
        {
            var page = ClientHost.Start();
            // Tab index 1 is the one holding the volume sliders; the ControlId lookup of "slider"
            // only finds its controls once that tab is shown.
            page.Call(OpenConfig(page, "Tuner") + ".OnSelectionChanged 1");
            var basic = page.ControlId("slider");
            page.SetBound(basic, "Volume", "0.2");
            page.SetBound(basic, "VolumeSound", "0.9");

            // A second start rebuilds the client, so the asserted volumes must have come back from
            // what the phone stored rather than from the first page's memory.
            ClientHost.Start();

            Assert.Equal(0.2, UserDataManager.ConfigData.Volume);
            Assert.Equal(0.9, UserDataManager.ConfigData.VolumeSound);
        }

        [Fact]
        public void TheBlockListAddsAndDeletesThroughTheServer()
        {
            var page = ClientHost.Start();
            page.Call(OpenConfig(page, "Blocker") + ".OnSelectionChanged 2");
            var block = page.ControlId("butonAdd");
            // Each add waits for the page's block binding to list every target so far, so the
            // second wait expects both names in order.
            AddBlock(page, block, "Troll", "user");
            page.WaitForScript("bind" + block + ".Block", "Troll");
            AddBlock(page, block, "Bad@0", "character");
            page.WaitForScript("bind" + block + ".Block", "Troll", "Bad@0");
            // the page lists the user's blocks in their order: the row of Troll
            page.Call(block + ".listView.OnSelectionChanged " + UserDataManager.User.Block.ToList().FindIndex(p => p.Target == "Troll"));
            page.Call(block + ".buttonDelete.OnClicked");

            page.WaitForScript("addSystemLog('ブロックを削除しました。'");
            // Troll is gone from the server (once the message has reached it), Bad@0 kept as a character
            System.Threading.SpinWait.SpinUntil(() => GetUser().Block.Count == 1, 5000);
            var user = GetUser().Block;
            Assert.Equal(new[] { "Bad@0" }, user.Select(p => p.Target));
            Assert.True(user[0].IsCharacter);
        }

        [Fact]
        public void TheAccountsMailAddressAndPasswordChangeWithTheirChecksAndTheAccountIsDeleted()
        {
            var page = ClientHost.Start();
            page.Call(OpenConfig(page, "Owner") + ".OnSelectionChanged 3");
            var account = page.ControlId("buttonWithdraw");
            var mail = page.ControlId("divLabel", "メールアドレス:");
            var password = page.ControlId("divLabel", "パスワード:");
            Edit(page, mail, "owner@example.com");
            page.WaitForScript("addSystemLog('メールアドレスを変更しました。'");
            // "ab" is two characters, below the four-character minimum, so the client refuses it
            // with a dialog before anything reaches the server.
            Edit(page, password, "ab");
            page.CloseDialog("パスワードは4文字以上で入力してください。", "buttonOK");
            Edit(page, password, "pass1234");
            page.WaitForScript("addSystemLog('パスワードを変更しました。'");
            var user = GetUser();
            Assert.Equal("owner@example.com", user.EmailAddress);
            // Authenticate answers an empty body for a refused login, so a non-empty answer means
            // the new password is accepted.
            Assert.NotEqual("", Authenticate(user.Id, "pass1234"));

            // the phone keeps the new password: スタート at the next start logs the stored user in
            page = ClientHost.Start();
            page.Call(page.ShowLoginView() + ".divStart.OnClicked");
            var select = page.ControlId("characterSlot1Div");
            page.WaitForScript("Characters", user.Id + "@0");
            page.Call(select + ".Select \"|" + user.Id + "@0\"");
            page.Call(select + ".buttonOK.OnClicked");
            page.Call(OpenConfig(page) + ".OnSelectionChanged 3");
            account = page.ControlId("buttonWithdraw");
            password = page.ControlId("divLabel", "パスワード:");
            page.Call(password + ".buttonEdit.OnClicked");
            EnterPassword(page, "wrong");
            page.CloseDialog("パスワードが違います。", "buttonOK");

            page.Call(account + ".buttonWithdraw.OnClicked");
            EnterPassword(page, "pass1234");
            page.CloseDialog("ユーザーを完全に削除してしまってよろしいですか？", "buttonOK");
            // The script count is taken before the last dialog closes so that WaitAfter only looks
            // at scripts emitted after it, here the login view's start button showing again.
            var logins = page.Scripts.Count;
            page.CloseDialog("QuestNotesをプレイしていただきありがとうございました。", "buttonOK");
            QuestTests.WaitAfter(page, logins, "_divStart\\\"");
            Assert.Null(UserDataManager.StorageManager.Load("userId"));
            Assert.Null(UserDataManager.StorageManager.Load("password"));
            // After the withdrawal the stored credentials are gone and the server no longer
            // authenticates the old id and password.
            Assert.Equal("", Authenticate(user.Id, "pass1234"));
        }

        [Fact]
        public void FeedbackIsSentAndReturnToTitleShowsTheLoginView()
        {
            var page = ClientHost.Start();
            OpenConfig(page, "Reporter");
            var system = page.ControlId("buttonReturnFeedback");
            page.Call(system + ".buttonReturnFeedback.OnClicked");
            var feedback = page.ControlId("inputTitle");
            // Pressing OK with both fields empty must raise the validation dialog and send
            // nothing.
            page.Call(feedback + ".buttonOK.OnClicked");
            page.CloseDialog("タイトルと内容を入力してください。", "buttonOK");
            // String values for SetBound carry a leading "|", as every string the tests hand the
            // page does.
            page.SetBound(feedback, "Title", "|門が開かない");
            page.SetBound(feedback, "Content", "|門の扉を踏んでも移動しません。");
            page.Call(feedback + ".buttonOK.OnClicked");
            page.WaitForScript("addSystemLog('報告を送信しました。ご協力ありがとうございます。'");

            var logins = page.Scripts.Count;
            page.Call(system + ".buttonReturnTitle.OnClicked");
            // Returning to the title re-binds the login view, and the bound data must still carry
            // the current UserId.
            QuestTests.WaitAfter(page, logins, "PhoneGapSharp.Binder.bind", "\\\"UserId\\\":\\\"" + UserDataManager.UserId + "\\\"");
        }

        /// <summary>
        /// A new player on the square opens the config from the footer. Returns the id of its tabs.
        /// </summary>
        private static string OpenConfig(ConsoleWebView.ConsoleWebView page, string name)
        {
            // The tutorial is switched off first so that it does not sit over the board while the
            // footer menu is used.
            UserDataManager.ConfigData.IsEnableTutorial = false;
            // Guid "N" format is 32 hex digits, and Remove(6) keeps the first six, e.g. "Tuner"
            // becomes "Tuner3f9a1c", so every run gets a fresh player name.
            page.EnterBoardAsNewPlayer(name + Guid.NewGuid().ToString("N").Remove(6));
            return OpenConfig(page);
        }

        /// <summary>
        /// The player on the square opens the config from the footer. Returns the id of its tabs.
        /// </summary>
        private static string OpenConfig(ConsoleWebView.ConsoleWebView page)
        {
            // The notice container's text being set marks the square as loaded; menu index 6 is
            // the footer entry that opens the config.
            page.WaitForScript("lean-noticecontainer').text('掲示板')");
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 6");
            return page.ControlId("navbar", "システム");
        }

        private static void AddBlock(ConsoleWebView.ConsoleWebView page, string block, string target, string type)
        {
            page.Call(block + ".butonAdd.OnClicked");
            // The page reads the name textbox and the type select, and these calls supply those
            // reads; the type must be "user" or "character".
            QuestTests.Answer(page, block + "textBoxName').val()", "|" + target);
            QuestTests.Answer(page, block + "selectBlockType').val()", "|" + type);
            page.WaitForScript("addSystemLog('", target + "をブロックに追加しました。");
        }

        /// <summary>
        /// An editable label edited: its edit button, then OK with the text typed
        /// </summary>
        private static void Edit(ConsoleWebView.ConsoleWebView page, string label, string text)
        {
            page.Call(label + ".buttonEdit.OnClicked");
            // The label's current text is read first and answered empty, and after OK the
            // textbox's value is answered with the new text.
            QuestTests.Answer(page, label + "divText').text()", "|");
            page.Call(label + ".butonOK.OnClicked");
            QuestTests.Answer(page, label + "textBox').val()", "|" + text);
        }

        /// <summary>
        /// The password asked for (パスワードの確認), typed and confirmed
        /// </summary>
        private static void EnterPassword(ConsoleWebView.ConsoleWebView page, string password)
        {
            var input = page.ControlId("text", "パスワードを入力してください。");
            page.Call(input + ".buttonOK.OnClicked");
            // The OK click comes before the answer because the page reads the password field only
            // after OK is pressed.
            QuestTests.Answer(page, input + "text').val()", "|" + password);
        }

        /// <summary>
        /// The logged-in user as the game server has it
        /// </summary>
        private static User GetUser()
        {
            // The callback API is turned into a blocking call: SetResult fills the task, and
            // Result waits until the server's answer arrives.
            var user = new TaskCompletionSource<User>();
            UserDataManager.QuestNotesClient.GetUserAsync(UserDataManager.UserId, null, (Action<User>)user.SetResult);
            return user.Task.Result;
        }

        private static string Authenticate(string id, string password)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, ClientHost.ServerUrl + "/Api/authenticate.ashx");
                request.Headers.Add("id", id);
                request.Headers.Add("password", password);
                // Returns the raw response body with the id and password sent as headers; an empty
                // string means the login was refused.
                return client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            }
        }
    }
}

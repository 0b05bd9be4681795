/*
 * Runs the entrance screens the way a player would, through a console web view: login,
 * registration, news, slot choice after a membership change, character select, creation, deletion
 * and sending a character home. Server-side state is set up first with HTTP posts to the register
 * and admin endpoints. Then Start boots the client to the login view, either as a new player with
 * the stored credentials removed or with them kept. Helpers find controls by matching the scripts
 * the page emits, set bound values through OnPropertyChanged and answer the page's value reads.
 * Clear empties the emitted script list before a step whose dialog text may already have appeared,
 * so that waits and Find match only the new scripts.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using QuestNotesCommon.Manager;
using Xunit;
using Page = ConsoleWebView.ConsoleWebView;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The entrance, run as a player runs it: log in, register, news, slots, character select, character creation
    /// </summary>
    public class EntranceTests
    {
        [Fact]
        public void AWrongPasswordAndAnEmptyIdAreRefusedAndTheRightPasswordOpensTheCharacterSelect()
        {
            Post("Api/register.ashx", "login1", "password", "pass1");
            var page = Start();
            var login = page.ControlId("divSwitch");
            page.Call(login + ".divSwitch.OnClicked");

            LogIn(page, login, "login1", "wrong");
            // The same refusal text comes up for both bad logins, so Clear must run before the
            // second one or the Dialog wait would match the first dialog.
            page.Call(Dialog(page, "ユーザーID、またはパスワードが間違っています。") + ".buttonCancel.OnClicked");
            page.WaitForScript(login + ".changeEnable('enable')");
            Clear(page);
            LogIn(page, login, "", "pass1");
            Dialog(page, "ユーザーID、またはパスワードが間違っています。");
            page.WaitForScript(login + ".changeEnable('enable')");
            LogIn(page, login, "login1", "pass1");

            // Slot ids are the user id, "@" and a slot index; waiting for "@2" means the slot list
            // has been bound.
            page.WaitForScript("Characters", "login1@2");
            Assert.Equal("login1", UserDataManager.User.Id);
            Assert.Equal("pass1", UserDataManager.StorageManager.Load("password"));
        }

        [Fact]
        public void TheSecondStartLogsInTheStoredUserWithoutRegisteringAgain()
        {
            StartAsNewPlayer();
            var userId = UserDataManager.User.Id;

            var page = Start(false);
            page.Call(page.ControlId("divStart") + ".divStart.OnClicked");

            page.WaitForScript("Characters", userId + "@0");
            Assert.Equal(userId, UserDataManager.User.Id);
            // A stored user skips the terms acceptance and registration entirely.
            Assert.DoesNotContain(Scripts(page), p => p.Contains("buttonOKWithAccept") || p.Contains("Register.."));
        }

        [Fact]
        public void RegisteringByHandRefusesAnEmptyIdAShortPasswordAndATakenIdThenTheUserLogsIn()
        {
            Post("Api/register.ashx", "taken3", "password", "pass1");
            var page = Start();
            var login = page.ControlId("divSwitch");
            page.Call(login + ".Register");
            var register = page.ControlId("inputPasswordConfirm");
            page.WaitForScript("Binder.bind(", "'" + register + "');");
            // Terms are accepted first so that the refusals below come from the id and password
            // checks.
            Set(page, register + ".IsAcceptTerms", true);

            page.Call(register + ".buttonOK.OnClicked");
            // The first OK has no user id at all, which the 3-to-50-character rule refuses.
            Dialog(page, "ユーザーIDは3文字以上50文字以下で入力してください。");
            Set(page, register + ".UserId", "taken3");
            Set(page, register + ".Password", "abc");
            Set(page, register + ".PasswordConfirm", "abc");
            page.Call(register + ".buttonOK.OnClicked");
            Dialog(page, "パスワードは4文字以上で入力してください。");
            Set(page, register + ".Password", "abcd");
            Set(page, register + ".PasswordConfirm", "abcd");
            page.Call(register + ".buttonOK.OnClicked");
            // "taken3" was registered by the post above, so the server refuses it even though the
            // password now meets the minimum.
            Dialog(page, "既に同一ユーザーIDが使用されています。");
            Set(page, register + ".UserId", "handmade3");
            page.Call(register + ".buttonOK.OnClicked");
            page.Call(Dialog(page, "新規ユーザーを登録しました。") + ".buttonCancel.OnClicked");
            // The register form's binding is removed once it closes, and only then is the login
            // form used.
            page.WaitForScript("Binder.unbind('bind" + register + "')");

            page.Call(login + ".divSwitch.OnClicked");
            LogIn(page, login, "handmade3", "abcd");
            page.WaitForScript("Characters", "handmade3@0");
        }

        [Fact]
        public void TheNewsListsWhatHappenedOnTheServerAndClosesOnOK()
        {
            Post("Api/register.ashx", "news4", "password", "pass1");
            var page = Start();

            var news = page.ControlId("content");
            // The capture group takes the popup's control prefix, such as "c12_", from the News
            // header script, so that its close call can be awaited.
            var popup = Find(page, "_header\\\">News", "(c\\d+_)header");
            page.WaitForScript(news + "content').html('", "新しいユーザーが登録されました。");
            page.Call(news + ".buttonOK.OnClicked");
            page.WaitForScript(popup + ".close();");
        }

        [Fact]
        public void AfterADowngradeThePlayerKeepsAsManySlotsAsTheNewTypeAllowsAndTheChoiceIsReadBack()
        {
            Post("Api/register.ashx", "member5", "password", "pass1");
            // The type is raised and then dropped so the login meets a downgrade, which shows the
            // membership notice and asks for fewer slots.
            Post("Api/Admin/ChangeUserType.ashx", "member5", "type", "Patron2");
            Post("Api/Admin/ChangeUserType.ashx", "member5", "type", "Free");
            var page = Start();
            var login = page.ControlId("divSwitch");
            page.Call(login + ".divSwitch.OnClicked");
            LogIn(page, login, "member5", "pass1");
            var notice = Dialog(page, "会員タイプが変更されました！");
            page.Call(notice + ".buttonCancel.OnClicked");
            // The notice's cancel is pressed three times on the same control id, one press per
            // step of the notice.
            page.Call(notice + ".buttonCancel.OnClicked");
            page.Call(notice + ".buttonCancel.OnClicked");

            var slots = page.ControlId("radiosClass");
            page.WaitForScript("Binder.bind(", "member5@4", "'" + slots + "');");
            Set(page, slots + ".Characters.0.IsChecked", true);
            Set(page, slots + ".Characters.2.IsChecked", true);
            page.Call(slots + ".buttonCancel.OnClicked");
            // Checking only two slots is refused because the Free type keeps three.
            page.Call(Dialog(page, "キャラクタースロットを3個選択してください。") + ".buttonCancel.OnClicked");
            Set(page, slots + ".Characters.4.IsChecked", true);
            page.Call(slots + ".buttonCancel.OnClicked");
            // Slots @0, @2 and @4 are listed one-based as empty slots 1, 3 and 5 in the
            // confirmation.
            page.Call(Dialog(page, "[空スロット1,空スロット3,空スロット5]") + ".buttonOK.OnClicked");
            var done = Dialog(page, "利用登録キャラクターの設定が完了しました。");
            page.WaitForScript("'SendJsonTypeMessage'", "UserMessage");
            // Clear runs after the server message is seen, so the slot-list wait that follows
            // matches a list bound after the choice.
            Clear(page);
            page.Call(done + ".buttonCancel.OnClicked");
            page.WaitForScript("Characters", "member5@2");

            // the next start reads the chosen slots back from the server (an empty slot is listed by its own id)
            page = Start(false);
            page.Call(page.ControlId("divStart") + ".divStart.OnClicked");
            page.WaitForScript("Characters", "member5@4");
            Assert.Equal("member5@0,member5@2,member5@4", UserDataManager.User.AvailableCharacterIds);
            // One character request goes out per kept slot: three kept slots, three requests.
            Assert.Equal(3, Scripts(page).Count(p => p.Contains("'GetCharacterWithFlag'")));
            Assert.DoesNotContain(Scripts(page), p => p.Contains("会員タイプが変更されました"));
            // the kept empty slot @4 opens the creation for that slot
            var select = page.ControlId("characterSlot1Div");
            Clear(page);
            // Selecting @4, which is empty, leads to the creation screen with its "次へ" button
            // rather than a login.
            page.Call(select + ".Select \"|member5@4\"");
            page.Call(select + ".buttonOK.OnClicked");
            page.WaitForScript("buttonOK\\\">次へ");
        }

        [Fact]
        public void DeletingACharacterAsksForThePasswordAndRefusesAWrongOne()
        {
            var page = ToCharacterSelect("deleter6");
            var select = CreateCharacter(page, "deleter6", "Dora");

            Delete(page, select, "deleter6@0", "wrong");
            // A wrong password is refused before any confirmation, and the cancel leaves the slot
            // in place.
            page.Call(Dialog(page, "パスワードが正しくありません。") + ".buttonCancel.OnClicked");
            Delete(page, select, "deleter6@0", "pass1");
            var confirm = Dialog(page, "キャラクター[Dora]を完全に削除してしまってよろしいですか？");
            // Clear runs before the confirmation so the slot-list wait and the check for "Dora"
            // see only the list sent after the deletion.
            Clear(page);
            page.Call(confirm + ".buttonOK.OnClicked");

            page.WaitForScript("Characters", "deleter6@2");
            Assert.DoesNotContain(Scripts(page), p => p.Contains("Dora"));
        }

        [Fact]
        public void SendingACharacterHomeAndSelectingItLogItInAsTheChosenCharacter()
        {
            var page = ToCharacterSelect("player6");
            var login = page.ControlId("divSwitch");
            var select = CreateCharacter(page, "player6", "Lena");

            page.Call(select + ".Select \"|player6@0\"");
            page.Call(select + ".buttonGear.OnClicked");
            page.Call(page.ControlId("buttonReturn") + ".buttonReturn.OnClicked");
            page.Call(Dialog(page, "キャラクター[Lena]をホームポイントに戻しますか？") + ".buttonOK.OnClicked");
            // Sending the character home logs in as that slot, navigates, and then unbinds the
            // login view when it leaves for the main screen.
            page.WaitForScript("'LoginBy'", "player6@0");
            page.WaitForScript("NavigateSpecialMessage");
            // the select view's true result: the login view leaves for the main screen (LayoutRootView)
            page.WaitForScript("Binder.unbind('bind" + login + "')");
            Assert.Equal("player6@0", UserDataManager.Character.Id);

            page = Start(false);
            login = page.ControlId("divStart");
            page.Call(login + ".divStart.OnClicked");
            select = page.ControlId("characterSlot1Div");
            // The restarted select must list Lena in slot @0 together with the empty slots.
            page.WaitForScript("Characters", "Lena", "player6@2");
            page.Call(select + ".Select \"|player6@0\"");
            page.Call(select + ".buttonOK.OnClicked");
            page.WaitForScript("Binder.unbind('bind" + login + "')");
            Assert.Equal("player6@0", UserDataManager.Character.Id);
        }

        [Fact]
        public void CreatingACharacterRefusesAnEmptyOrTakenNameKeepsWithinTheStatusPointsAndRegistersTheChoices()
        {
            var page = ToCharacterSelect("creator7");
            var select = CreateCharacter(page, "creator7", "Cora");
            Clear(page);
            page.Call(select + ".Select \"|creator7@1\"");
            page.Call(select + ".buttonOK.OnClicked");
            // The capture takes the creation screen's control prefix from its "次へ" OK button, and
            // every step advances through that same button.
            var create = Find(page, "buttonOK\\\">次へ", "(c\\d+_)buttonOK\\\\\">次へ");
            var name = page.ControlId("inputName") + ".Character.CharacterBase.Name";

            page.Call(create + ".buttonOK.OnClicked");
            // The Agility row's control prefix is taken from the script that renders it; its
            // buttonUp raises the stat.
            var agility = Find(page, "data-type=\\\"Agility", "(c\\d+_)\\\\\" data-type=\\\\\"Agility");
            for (var i = 0; i < 6; i++)
            {
                page.Call(agility + ".buttonUp.OnClicked");
            }
            page.WaitForScript("PlayerCharacter.CP',1)");
            // Each of the six raises emits one collapse of divNext, and CP reaching 1 is awaited
            // before counting.
            Assert.Equal(6, Scripts(page).Count(p => p.Contains(".changeVisible('divNext','collapse')")));
            page.Call(create + ".buttonOK.OnClicked");
            var classes = page.ControlId("radiosClass");
            page.WaitForScript("Binder.bind(", "ウォリアー", "'" + classes + "');");
            Set(page, classes + ".Classes.0.IsChecked", true);
            page.Call(create + ".buttonOK.OnClicked");
            var skills = page.ControlId("buttonReset");
            // Skill 0 is raised twice and skill 1 once, so their levels read back as 2 and 1.
            page.Call(skills + ".LevelUpAt 0");
            page.Call(skills + ".LevelUpAt 0");
            page.Call(skills + ".LevelUpAt 1");
            page.Call(create + ".buttonOK.OnClicked");

            // The first create has no name and is refused with the name dialog; "Cora" is then
            // refused by the server as already taken.
            Create(page, create);
            page.Call(Dialog(page, "キャラクター名を入力してください。") + ".buttonCancel.OnClicked");
            Set(page, name, "Cora");
            Create(page, create);
            page.Call(Dialog(page, "新規キャラクター[Cora]を作成しますか？") + ".buttonOK.OnClicked");
            page.Call(Dialog(page, "既に使用されているキャラクター名です。") + ".buttonCancel.OnClicked");
            Set(page, name, "Cody");
            Create(page, create);
            page.Call(Dialog(page, "新規キャラクター[Cody]を作成しますか？") + ".buttonOK.OnClicked");
            page.Call(Dialog(page, "新規キャラクターを登録しました。") + ".buttonCancel.OnClicked");

            page.WaitForScript("Characters", "creator7@1", "Cody");
            var cody = UserDataManager.User.Characters.Single(p => p.Id == "creator7@1").CharacterBase;
            // Checks that the created character kept the six Agility raises, the first class and
            // the skill levels.
            Assert.Equal(16, cody.Agility);
            Assert.Equal("Warrior", cody.CharacterClass.Single().ClassId);
            Assert.Equal(new[] { 2, 1 }, cody.CharacterSkill.Select(p => p.Level));
        }

        [Fact]
        public void AOneTapPlayerIsNotAskedForAPasswordToDeleteACharacter()
        {
            var page = StartAsNewPlayer();
            var userId = UserDataManager.User.Id;
            var select = CreateCharacter(page, userId, "Tapp");
            var slot = userId + "@0";

            page.Call(select + ".Select \"|" + slot + "\"");
            page.Call(select + ".buttonGear.OnClicked");
            // A one-tap player reaches the delete confirmation straight away, with no password
            // prompt in between.
            page.Call(page.ControlId("buttonDelete") + ".buttonDelete.OnClicked");

            Dialog(page, "キャラクター[Tapp]を完全に削除してしまってよろしいですか？");
            Assert.DoesNotContain(Scripts(page), p => p.Contains("パスワードの確認"));
        }

        /// <summary>
        /// One HttpClient is shared across all posts; Send is its synchronous call.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient();

        /// <summary>
        /// a request to the game-server stand-in with the headers id and one more (its answer must not be empty)
        /// </summary>
        private static void Post(string path, string id, string header, string value)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, ClientHost.ServerUrl + "/" + path);
            request.Headers.Add("id", id);
            request.Headers.Add(header, value);
            // Every setup post must get a non-empty answer, otherwise the test fails at setup.
            Assert.NotEmpty(_http.Send(request).Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// the start up to the login view; a new player unless the stored user is kept
        /// </summary>
        private static Page Start(bool isNewPlayer = true)
        {
            var page = ClientHost.Start();
            if (isNewPlayer)
            {
                // Removing the stored id and password makes the client treat the start as a first
                // start.
                UserDataManager.StorageManager.Delete("userId");
                UserDataManager.StorageManager.Delete("password");
            }
            page.Call("OnLoaded 800 1280");
            page.Call("OnAssetLoaded");
            // The login view's binding, which carries CurrentUserId, shows that the view is ready
            // to take calls.
            page.WaitForScript("Binder.bind(", "CurrentUserId");
            return page;
        }

        private static Page StartAsNewPlayer()
        {
            var page = Start();
            page.Call(page.ControlId("divStart") + ".divStart.OnClicked");
            var term = page.ControlId("buttonOKWithAccept");
            page.Call(term + ".checkbox.OnChecked");
            // The page reads the checkbox's checked state after the click, and this supplies it as
            // true.
            page.AnswerTask("checkbox').prop('checked')", "true");
            page.Call(term + ".buttonOKWithAccept.OnClicked");
            // After accepting the terms the client registers a new user and then loads its
            // characters, ending with the slot list.
            page.WaitForScript("Loading Characters...");
            page.WaitForScript("Characters", UserDataManager.User.Id + "@2");
            return page;
        }

        /// <summary>
        /// a user registered on the server logs in with the form, up to the character select's slots
        /// </summary>
        private static Page ToCharacterSelect(string userId)
        {
            Post("Api/register.ashx", userId, "password", "pass1");
            var page = Start();
            var login = page.ControlId("divSwitch");
            page.Call(login + ".divSwitch.OnClicked");
            LogIn(page, login, userId, "pass1");
            page.WaitForScript("Characters", userId + "@2");
            return page;
        }

        private static void LogIn(Page page, string login, string userId, string password)
        {
            Set(page, login + ".UserId", userId);
            Set(page, login + ".Password", password);
            // Login reads the bound UserId and Password, so both are set before it is called.
            page.Call(login + ".Login");
        }

        /// <summary>
        /// the page's two-way binding: the value typed or checked for a bound member (bindc5_.Member)
        /// </summary>
        private static void Set(Page page, string member, object value)
        {
            // Strings get the "|" prefix and other values stay raw JSON; e.g. Set(page,
            // "c5_.UserId", "a") serializes {"propertyName":"bindc5_.UserId","value":"|a"}.
            var json = JsonConvert.SerializeObject(new { propertyName = "bind" + member, value = value is string ? "|" + value : value });
            // The quotes are escaped so the JSON can travel as one quoted "|" string argument of
            // OnPropertyChanged.
            page.Call("OnPropertyChanged \"|" + json.Replace("\"", "\\\"") + "\"");
        }

        /// <summary>
        /// the control id of the dialog that shows the text given
        /// </summary>
        private static string Dialog(Page page, string text)
        {
            // The dialog's control prefix is captured from the script that fills its content with
            // the text.
            return Find(page, "_contentText').html('" + text, "#(c\\d+_)contentText");
        }

        private static string Find(Page page, string text, string pattern)
        {
            // The first script containing the text is matched; with no match, Groups[1].Value is
            // an empty string.
            return Regex.Match(page.WaitForScript(text), pattern).Groups[1].Value;
        }

        private static string[] Scripts(Page page)
        {
            // The snapshot is copied under the same lock that Clear takes, so a copy and a clear
            // never overlap.
            lock (page.Scripts)
            {
                return page.Scripts.ToArray();
            }
        }

        private static void Clear(Page page)
        {
            lock (page.Scripts)
            {
                page.Scripts.Clear();
            }
        }

        /// <summary>
        /// creates a character in the user's first slot: its name, each step as it stands, 作成 and the two
        /// confirmations; then the slots are listed again
        /// </summary>
        private static string CreateCharacter(Page page, string userId, string name)
        {
            var select = page.ControlId("characterSlot1Div");
            Clear(page);
            page.Call(select + ".Select \"|" + userId + "@0\"");
            page.Call(select + ".buttonOK.OnClicked");
            // The creation screen's prefix comes from its "次へ" button, and four OKs step past the
            // remaining screens as they stand.
            var create = Find(page, "buttonOK\\\">次へ", "(c\\d+_)buttonOK\\\\\">次へ");
            var basic = page.ControlId("inputName");
            page.WaitForScript("Binder.bind(", "'" + basic + "');");
            Set(page, basic + ".Character.CharacterBase.Name", name);
            for (var i = 0; i < 4; i++)
            {
                page.Call(create + ".buttonOK.OnClicked");
            }
            Create(page, create);
            page.Call(Dialog(page, "新規キャラクター[" + name + "]を作成しますか？") + ".buttonOK.OnClicked");
            page.Call(Dialog(page, "新規キャラクターを登録しました。") + ".buttonCancel.OnClicked");
            // The list must show the new name together with "@2" before the select id is handed
            // back.
            page.WaitForScript("Characters", name, userId + "@2");
            return select;
        }

        /// <summary>
        /// 作成 on the last step, and OK on its confirmation
        /// </summary>
        private static void Create(Page page, string create)
        {
            Clear(page);
            page.Call(create + ".buttonOK.OnClicked");
            // The first confirmation after 作成 is answered with its buttonCancel control; the
            // caller handles the next dialog.
            page.Call(Dialog(page, "キャラクターを作成してもよろしいですか？") + ".buttonCancel.OnClicked");
        }

        /// <summary>
        /// the gear menu's 削除 on a slot, answered with the password given
        /// </summary>
        private static void Delete(Page page, string select, string slot, string password)
        {
            Clear(page);
            page.Call(select + ".Select \"|" + slot + "\"");
            page.Call(select + ".buttonGear.OnClicked");
            page.Call(page.ControlId("buttonDelete") + ".buttonDelete.OnClicked");
            page.Call(page.ControlId("text") + ".buttonOK.OnClicked");
            // The password is answered after OK is pressed on the password prompt, because that is
            // when the page reads the field.
            page.AnswerTask("_text').val()", "|" + password);
        }
    }
}

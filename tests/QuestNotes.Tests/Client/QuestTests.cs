/*
 * Plays the home point's quests on a ConsoleWebView page: actions are page.Call strings naming a
 * control id and an event, and results are awaited by scanning the scripts the page prints.
 * Control ids are prefixes such as c7_, read from printed markup by regex. Most waits take a
 * script count, so only scripts printed after an action can satisfy them. The tests also read the
 * game server's OData feeds over HTTP to compare the server's data with what the client shows. The
 * internal helpers are shared with other test classes, and _answered holds answered tasks for
 * every page across all tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The quests of the home point: the notice opens the quest search, a quest is shown and accepted, played to its
    /// end (the completion and its review), and reviewed.
    /// </summary>
    public class QuestTests
    {
        /// <summary>
        /// the page tasks answered, by page
        /// </summary>
        private static readonly HashSet<string> _answered = new HashSet<string>();

        [Fact]
        public void TheNoticeOpensTheQuestSearchAndAnAcceptedQuestLoadsItsBoard()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("Quester" + Guid.NewGuid().ToString("N").Remove(6));
            var search = OpenQuestSearch(page);

            // Names pulls every Name value from the bound JSON, in list order, so the default list
            // must show the herb quest before the goblin quest.
            Assert.Equal(new[] { "薬草集め", "ゴブリン退治" }, Names(page.WaitForScript("bind" + search + ".CurrentScenarios", "ゴブリン退治")));
            var quest = ShowQuest(page, search, 0);
            page.WaitForScript("bind" + quest, "森で薬草を摘んでくる、はじめての依頼です。");
            page.Call(quest + ".buttonMore.OnClicked");
            // The server's review texts for quest-herb must equal the texts bound to the page;
            // both sides are sorted, so order does not matter.
            var reviews = Feed("Review").Where(p => (string)p["ScenarioId"] == "quest-herb").Select(p => (string)p["Text"]).ToArray();
            var list = page.WaitForScript("PhoneGapSharp.Binder.bind(", "Reviews");
            // The pattern reads each Text value from the escaped JSON of the bind script and stops
            // at the first backslash.
            Assert.Equal(reviews.OrderBy(p => p), Regex.Matches(list, "\\\\\"Text\\\\\":\\\\\"([^\\\\]+)").Cast<Match>().Select(p => p.Groups[1].Value).OrderBy(p => p));
            page.Call(page.ControlId("listContainer", "Review") + ".buttonClose.OnClicked");
            page.Call(quest + ".buttonAccept.OnClicked");

            page.WaitForScript("_spanScenarioName').text('薬草集め')");
            page.WaitForScript("showText('森の奥に生える薬草を摘んできてほしい、という依頼だ。')");
            // Accepting moves the character onto the forest board; the part of the id after @
            // varies, so only the prefix is checked.
            Assert.StartsWith("board:quest-herb--forest@", UserDataManager.Character.Board.Id);
            Assert.Equal("quest-herb", UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId);
        }

        [Fact]
        public void TheSearchFiltersByItsOptionsAndOrdersNewByDateAndRankingByPlayCount()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("Seeker" + Guid.NewGuid().ToString("N").Remove(6));
            var search = OpenQuestSearch(page);
            page.WaitForScript("bind" + search + ".CurrentScenarios", "ゴブリン退治");

            // New lists by date, goblin first; Ranking with RankingType PlayCount lists herb
            // first.
            Assert.Equal(new[] { "ゴブリン退治", "薬草集め" }, Search(page, search, "New", ""));
            page.SetBound(search, "RankingType", "PlayCount");
            Assert.Equal(new[] { "薬草集め", "ゴブリン退治" }, Search(page, search, "Ranking", ""));
            Assert.Equal(new[] { "ゴブリン退治" }, Search(page, search, "Search", "ゴブリン"));
            Assert.Equal(new[] { "薬草集め", "ゴブリン退治" }, Search(page, search, "OwnerSearch", "guild"));
            // A fresh player owns no quest, so searching by its own id lists none.
            Assert.Empty(Search(page, search, "OwnerSearch", UserDataManager.Character.Id));
            // Level10 filters out both quests; Novice with one player brings both back.
            page.SetBound(search, "TargetLevelType", "Level10");
            Assert.Empty(Search(page, search, "New", ""));
            page.SetBound(search, "TargetLevelType", "Novice");
            page.SetBound(search, "PlayerCountType", "One");
            Assert.Equal(2, Search(page, search, "New", "").Length);
        }

        [Fact]
        public void SteppingOnTheHerbCompletesTheQuestWithItsRewardAndAReviewThatIsReadBack()
        {
            var page = ClientHost.Start();
            UserDataManager.ConfigData.IsEnableTutorial = false;
            var board = page.EnterBoardAsNewPlayer("Herbalist" + Guid.NewGuid().ToString("N").Remove(6));
            // The money is read before accepting, so the reward is checked as a gain of 60.
            var money = UserDataManager.Character.CharacterBase.PlayerCharacter.Money;
            AcceptHerbQuest(page);

            var completion = FinishHerbQuest(page, board, 0);
            var rewards = page.WaitForScript("Binder.bind(", "bind" + completion, "Rewards");
            Assert.Contains("ActualValue\\\":10,\\\"Description\\\":\\\"薬草の納品", rewards);
            page.WaitForScript("addSystemLog('60ルド&nbsp;手に入れた。'");
            page.WaitForScript("addSystemLog('40EXP&nbsp;手に入れた。'");
            // The review checkbox is ticked, so OK asks for a rate and a review text.
            page.Call(completion + ".checkbox.OnChecked");
            Answer(page, completion + "checkbox').prop('checked')", "true");
            page.Call(completion + ".buttonOK.OnClicked");
            Answer(page, completion + "checkbox').prop('checked')", "true");
            // A rate of 0 is refused with a dialog that asks for a review, which is closed; OK is
            // then clicked again.
            Answer(page, ".getValue()", "0");
            page.CloseDialog("レビューを入力してください。", "buttonOK");
            page.Call(completion + ".buttonOK.OnClicked");
            Answer(page, completion + "checkbox').prop('checked')", "true");
            // Answer skips tasks already in _answered, so each pass answers a new rate task and a
            // new text task.
            for (var i = 0; i < 2; i++)
            {
                Answer(page, ".getValue()", "4");
                Answer(page, "_textArea').val()", "|薬草がすぐ見つかりました");
            }
            page.WaitForScript("Binder.unbind('bind" + completion + "')");

            var character = Feed("CharacterBase").First(p => (string)p["Id"] == UserDataManager.Character.Id);
            // The server's stored character must show the 60 gained, and level 2 after the 40 EXP.
            Assert.Equal(money + 60, (int)character["PlayerCharacter"]["Money"]);
            Assert.Equal(2, (int)character["Level"]);
            Assert.Equal(money + 60, UserDataManager.Character.CharacterBase.PlayerCharacter.Money);
            // The review stored on the server holds Rate 8 for the 4 answered in the page.
            Assert.Contains(Feed("Review"), p => (string)p["Text"] == "薬草がすぐ見つかりました" && (int)p["Rate"] == 8);
        }

        [Fact]
        public void AQuestCompletedAgainPaysNoReward()
        {
            var page = ClientHost.Start();
            UserDataManager.ConfigData.IsEnableTutorial = false;
            var board = page.EnterBoardAsNewPlayer("Replayer" + Guid.NewGuid().ToString("N").Remove(6));
            AcceptHerbQuest(page);
            var completion = FinishHerbQuest(page, board, 0);
            page.Call(completion + ".buttonOK.OnClicked");
            Answer(page, completion + "checkbox').prop('checked')", "false");
            page.WaitForScript("Binder.unbind('bind" + completion + "')");
            // Money is read after the first completion, so the second completion must leave it
            // unchanged on both client and server.
            var money = UserDataManager.Character.CharacterBase.PlayerCharacter.Money;

            page.Call(page.ControlId("menu") + ".OnSelectionChanged 6");
            page.Call(page.ControlId("buttonReturnStart") + ".buttonReturnHome.OnClicked");
            var confirm = page.ControlId("divCheckbox", "buttonCancel");
            page.WaitForScript(confirm + "divMessage').text('");
            // Every later wait passes this count, because the first run printed the same texts and
            // ids, and those older scripts must not satisfy the waits.
            var count = Scripts(page).Count;
            page.Call(confirm + ".buttonOK.OnClicked");
            Answer(page, confirm + "checkbox').prop('checked')", "false");
            var search = OpenQuestSearch(page, count);
            WaitAfter(page, count, "bind" + search + ".CurrentScenarios", "ゴブリン退治");
            page.Call(search + ".listView.OnSelectionChanged 0");
            page.Call(search + ".buttonShow.OnClicked");
            // The quest window's id is the prefix read from buttonAccept markup printed after
            // count, e.g. id=\"c9_buttonAccept\" gives c9_.
            var quest = Regex.Match(WaitAfter(page, count, "_buttonAccept\\\""), "id=\\\\\"(c\\d+_)buttonAccept").Groups[1].Value;
            WaitAfter(page, count, "bind" + quest, "薬草集め");
            page.Call(quest + ".buttonAccept.OnClicked");
            // Passing count makes this wait skip the first run's introduction message.
            ReadMessage(page, "森の奥", count);
            completion = FinishHerbQuest(page, board, count);

            WaitAfter(page, count, completion + "divMessage').text('既にクリアしたクエストなので報酬はもらえません。')");
            Assert.Contains("\\\"Rewards\\\":[]", page.WaitForScript("Binder.bind(", "bind" + completion));
            page.Call(completion + ".buttonOK.OnClicked");
            Answer(page, completion + "checkbox').prop('checked')", "false");
            WaitAfter(page, count, "Binder.unbind('bind" + completion + "')");
            Assert.Equal(money, UserDataManager.Character.CharacterBase.PlayerCharacter.Money);
            Assert.Equal(money, (int)Feed("CharacterBase").First(p => (string)p["Id"] == UserDataManager.Character.Id)["PlayerCharacter"]["Money"]);
        }

        /// <summary>
        /// Steps from the forest's entry onto the herb and reads its message (sent after the first scripts, count): the
        /// quest is cleared. Returns the completion window's id.
        /// </summary>
        internal static string FinishHerbQuest(ConsoleWebView.ConsoleWebView page, string board, int count)
        {
            // Pairs of x and y: east along row 5 from (2,5) to (8,5), then north to (8,2), where
            // the herb message comes.
            Walk(page, board, new[] { 2, 5, 3, 5, 4, 5, 5, 5, 6, 5, 7, 5, 8, 5, 8, 4, 8, 3, 8, 2 });
            ReadMessage(page, "薬草を見つけた！", count);
            // The completion window's id is the prefix of divButtonOK, taken from the newest
            // markup printed after count that also holds Rewards.
            return Regex.Match(WaitAfter(page, count, "_divButtonOK\\\"", ".Rewards"), "id=\\\\\"(c\\d+_)divButtonOK").Groups[1].Value;
        }

        /// <summary>
        /// The notice on the square (its click event shows a message, then opens the search). Returns the search's id.
        /// </summary>
        internal static string OpenQuestSearch(ConsoleWebView.ConsoleWebView page, int count = 0)
        {
            // The half-second pause after the notice's label appears comes before the click is
            // sent.
            WaitAfter(page, count, "lean-noticecontainer').text('掲示板')");
            Thread.Sleep(500);
            page.Call("lean-notice.container.OnClicked");
            ReadMessage(page, "【掲示板】", count);
            // The search's id is the prefix of its selectSearchType element in markup printed
            // after count.
            return Regex.Match(WaitAfter(page, count, "_selectSearchType\\\""), "id=\\\\\"(c\\d+_)selectSearchType").Groups[1].Value;
        }

        /// <summary>
        /// Reads on past the scenario's message that begins with the text (sent after the first scripts, count), once the
        /// log has it
        /// </summary>
        internal static void ReadMessage(ConsoleWebView.ConsoleWebView page, string text, int count = 0)
        {
            // The system log line comes first, then the showText script whose control prefix
            // receives OnNext to read on.
            WaitAfter(page, count, "addSystemLog('" + text);
            page.Call(Regex.Match(WaitAfter(page, count, "showText('" + text), "(c\\d+_)\\.showText").Groups[1].Value + ".OnNext");
        }

        /// <summary>
        /// Selects a row of the search's list and shows its quest. Returns the quest window's id.
        /// </summary>
        internal static string ShowQuest(ConsoleWebView.ConsoleWebView page, string search, int index)
        {
            page.Call(search + ".listView.OnSelectionChanged " + index);
            page.Call(search + ".buttonShow.OnClicked");
            // The quest window's id is looked up by its buttonAccept control.
            return page.ControlId("buttonAccept");
        }

        /// <summary>
        /// The herb quest accepted from the search: its board loads and its introduction is read
        /// </summary>
        internal static void AcceptHerbQuest(ConsoleWebView.ConsoleWebView page)
        {
            var search = OpenQuestSearch(page);
            page.WaitForScript("bind" + search + ".CurrentScenarios", "薬草集め");
            var quest = ShowQuest(page, search, 0);
            page.WaitForScript("bind" + quest, "薬草集め");
            page.Call(quest + ".buttonAccept.OnClicked");
            ReadMessage(page, "森の奥");
        }

        /// <summary>
        /// Steps the character tip by tip (x, y pairs), each once it has reached the last
        /// </summary>
        internal static void Walk(ConsoleWebView.ConsoleWebView page, string board, int[] path)
        {
            for (var i = 0; i < path.Length; i += 2)
            {
                var location = "{\\\"X\\\":" + path[i] + ",\\\"Y\\\":" + path[i + 1] + "}";
                var count = Scripts(page).Count;
                // A click is sent every 0.5 s, up to 20 times, until a moveTo to this tip appears
                // after count, since the board ignores clicks while an event runs.
                for (var tries = 0; tries < 20 && !Scripts(page).Skip(count).Any(p => p.Contains(".moveTo(") && p.Contains(location)); tries++)
                {
                    // the board takes a click once the event before has ended
                    page.Call(board + ".Tip_Clicked " + location.Replace("\\", ""));
                    Thread.Sleep(500);
                }
                // If the clicks have not moved the character, this waits up to about 10 s more and
                // then throws.
                WaitAfter(page, count, ".moveTo(", location);
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Sets the search's type and words, searches, and returns the names listed once the list has loaded
        /// </summary>
        private static string[] Search(ConsoleWebView.ConsoleWebView page, string search, string type, string query)
        {
            page.SetBound(search, "SearchType", type);
            // The query is sent with a leading "|", as the other string arguments of page.Call
            // are.
            page.SetBound(search, "Query", "|" + query);
            var count = Scripts(page).Count;
            page.Call(search + ".buttonSearch.OnClicked");
            // Polls up to 200 times 50 ms for a loading icon added and then removed after the
            // click; on timeout it goes on and reads whatever list is there.
            for (var i = 0; i < 200 && !Scripts(page).Skip(count).SkipWhile(p => !p.Contains("addClass('ui-icon-loading')")).Any(p => p.Contains("removeClass('ui-icon-loading')")); i++)
            {
                Thread.Sleep(50);
            }
            // The newest list bound after the click is read; Last throws if no such bind was
            // printed.
            return Names(Scripts(page).Skip(count).Last(p => p.Contains("bind" + search + ".CurrentScenarios")));
        }

        /// <summary>
        /// Waits until a script sent after the first ones (count) holds every text given, and returns it
        /// </summary>
        internal static string WaitAfter(ConsoleWebView.ConsoleWebView page, int count, params string[] texts)
        {
            for (var i = 0; i < 200; i++)
            {
                // Each of up to 200 tries, 50 ms apart (about 10 s), takes the newest script after
                // count that holds all the texts.
                var script = Scripts(page).Skip(count).LastOrDefault(p => texts.All(p.Contains));
                if (script != null)
                {
                    return script;
                }
                Thread.Sleep(50);
            }
            // The timeout message carries every script printed after count and the page's errors.
            throw new TimeoutException("no new script holds " + string.Join(", ", texts) + "\n" + string.Join("\n", Scripts(page).Skip(count)) + string.Join("\n", page.Errors));
        }

        /// <summary>
        /// The scripts printed so far (the page prints on while they are copied: copied again then)
        /// </summary>
        private static List<string> Scripts(ConsoleWebView.ConsoleWebView page)
        {
            while (true)
            {
                try
                {
                    // ToList throws ArgumentException when the page adds a script during the copy,
                    // and then the copy is tried again until one succeeds.
                    return page.Scripts.ToList();
                }
                catch (ArgumentException)
                {
                }
            }
        }

        private static string[] Names(string script)
        {
            return Regex.Matches(script, "\\\\\"Name\\\\\":\\\\\"([^\\\\]+)").Cast<Match>().Select(p => p.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// Answers the newest page task, not yet answered, whose script holds the text
        /// </summary>
        internal static void Answer(ConsoleWebView.ConsoleWebView page, string text, string value)
        {
            for (var i = 0; i < 200; i++)
            {
                // Scripts without setTaskResult yield "" and are skipped; a task id is keyed with
                // the page's hash, so the same id on another page still counts as unanswered.
                var taskId = Scripts(page).Where(p => p.Contains(text)).Select(p => Regex.Match(p, "setTaskResult\\('(\\w+)'").Groups[1].Value)
                    .LastOrDefault(p => p != "" && !_answered.Contains(page.GetHashCode() + ":" + p));
                if (taskId != null)
                {
                    _answered.Add(page.GetHashCode() + ":" + taskId);
                    // The answer goes back as JSON holding taskId and value, behind the "|"
                    // prefix.
                    page.Call("SetTaskResult \"|{\\\"taskId\\\":\\\"" + taskId + "\\\",\\\"value\\\":\\\"" + value + "\\\"}\"");
                    return;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no page task holds " + text);
        }

        /// <summary>
        /// The entries of a feed of the game server
        /// </summary>
        internal static JArray Feed(string entitySet)
        {
            using (var client = new HttpClient())
            {
                // Blocks on the HTTP GET and returns the OData response's value array; the cast
                // fails if value is not an array.
                return (JArray)JObject.Parse(client.GetStringAsync(ClientHost.ServerUrl + "/odata/" + entitySet).Result)["value"];
            }
        }
    }
}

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

            Assert.Equal(new[] { "薬草集め", "ゴブリン退治" }, Names(page.WaitForScript("bind" + search + ".CurrentScenarios", "ゴブリン退治")));
            var quest = ShowQuest(page, search, 0);
            page.WaitForScript("bind" + quest, "森で薬草を摘んでくる、はじめての依頼です。");
            page.Call(quest + ".buttonMore.OnClicked");
            var reviews = Feed("Review").Where(p => (string)p["ScenarioId"] == "quest-herb").Select(p => (string)p["Text"]).ToArray();
            var list = page.WaitForScript("PhoneGapSharp.Binder.bind(", "Reviews");
            Assert.Equal(reviews.OrderBy(p => p), Regex.Matches(list, "\\\\\"Text\\\\\":\\\\\"([^\\\\]+)").Cast<Match>().Select(p => p.Groups[1].Value).OrderBy(p => p));
            page.Call(page.ControlId("listContainer", "Review") + ".buttonClose.OnClicked");
            page.Call(quest + ".buttonAccept.OnClicked");

            page.WaitForScript("_spanScenarioName').text('薬草集め')");
            page.WaitForScript("showText('森の奥に生える薬草を摘んできてほしい、という依頼だ。')");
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

            Assert.Equal(new[] { "ゴブリン退治", "薬草集め" }, Search(page, search, "New", ""));
            page.SetBound(search, "RankingType", "PlayCount");
            Assert.Equal(new[] { "薬草集め", "ゴブリン退治" }, Search(page, search, "Ranking", ""));
            Assert.Equal(new[] { "ゴブリン退治" }, Search(page, search, "Search", "ゴブリン"));
            Assert.Equal(new[] { "薬草集め", "ゴブリン退治" }, Search(page, search, "OwnerSearch", "guild"));
            Assert.Empty(Search(page, search, "OwnerSearch", UserDataManager.Character.Id));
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
            var money = UserDataManager.Character.CharacterBase.PlayerCharacter.Money;
            AcceptHerbQuest(page);
            Walk(page, board, new[] { 2, 5, 3, 5, 4, 5, 5, 5, 6, 5, 7, 5, 8, 5, 8, 4, 8, 3, 8, 2 });
            ReadMessage(page, "薬草を見つけた！");

            var completion = page.ControlId("divButtonOK", ".Rewards");
            var rewards = page.WaitForScript("bind" + completion, "Rewards");
            Assert.Contains("ActualValue\\\":10,\\\"Description\\\":\\\"薬草の納品", rewards);
            page.WaitForScript("addSystemLog('60ルド&nbsp;手に入れた。'");
            page.WaitForScript("addSystemLog('40EXP&nbsp;手に入れた。'");
            page.Call(completion + ".checkbox.OnChecked");
            Answer(page, completion + "checkbox').prop('checked')", "true");
            page.Call(completion + ".buttonOK.OnClicked");
            Answer(page, completion + "checkbox').prop('checked')", "true");
            Answer(page, ".getValue()", "0");
            page.CloseDialog("レビューを入力してください。", "buttonOK");
            page.Call(completion + ".buttonOK.OnClicked");
            Answer(page, completion + "checkbox').prop('checked')", "true");
            for (var i = 0; i < 2; i++)
            {
                Answer(page, ".getValue()", "4");
                Answer(page, "_textArea').val()", "|薬草がすぐ見つかりました");
            }
            page.WaitForScript("Binder.unbind('bind" + completion + "')");

            var character = Feed("CharacterBase").First(p => (string)p["Id"] == UserDataManager.Character.Id);
            Assert.Equal(money + 60, (int)character["PlayerCharacter"]["Money"]);
            Assert.Equal(2, (int)character["Level"]);
            Assert.Equal(money + 60, UserDataManager.Character.CharacterBase.PlayerCharacter.Money);
            Assert.Contains(Feed("Review"), p => (string)p["Text"] == "薬草がすぐ見つかりました" && (int)p["Rate"] == 8);
        }

        /// <summary>
        /// The notice on the square (its click event shows a message, then opens the search). Returns the search's id.
        /// </summary>
        internal static string OpenQuestSearch(ConsoleWebView.ConsoleWebView page)
        {
            page.WaitForScript("lean-noticecontainer').text('掲示板')");
            Thread.Sleep(500);
            page.Call("lean-notice.container.OnClicked");
            ReadMessage(page, "【掲示板】");
            return page.ControlId("selectSearchType");
        }

        /// <summary>
        /// Reads on past the scenario's message that begins with the text, once the log has it
        /// </summary>
        internal static void ReadMessage(ConsoleWebView.ConsoleWebView page, string text)
        {
            page.WaitForScript("addSystemLog('" + text);
            page.Call(Regex.Match(page.WaitForScript("showText('" + text), "(c\\d+_)\\.showText").Groups[1].Value + ".OnNext");
        }

        /// <summary>
        /// Selects a row of the search's list and shows its quest. Returns the quest window's id.
        /// </summary>
        internal static string ShowQuest(ConsoleWebView.ConsoleWebView page, string search, int index)
        {
            page.Call(search + ".listView.OnSelectionChanged " + index);
            page.Call(search + ".buttonShow.OnClicked");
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
                page.Call(board + ".Tip_Clicked " + location.Replace("\\", ""));
                page.WaitForScript(".moveTo(", location);
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Sets the search's type and words, searches, and returns the names listed once the list has loaded
        /// </summary>
        private static string[] Search(ConsoleWebView.ConsoleWebView page, string search, string type, string query)
        {
            page.SetBound(search, "SearchType", type);
            page.SetBound(search, "Query", "|" + query);
            var count = Scripts(page).Count;
            page.Call(search + ".buttonSearch.OnClicked");
            for (var i = 0; i < 200 && !Scripts(page).Skip(count).SkipWhile(p => !p.Contains("addClass('ui-icon-loading')")).Any(p => p.Contains("removeClass('ui-icon-loading')")); i++)
            {
                Thread.Sleep(50);
            }
            return Names(Scripts(page).Skip(count).Last(p => p.Contains("bind" + search + ".CurrentScenarios")));
        }

        private static List<string> Scripts(ConsoleWebView.ConsoleWebView page)
        {
            lock (page.Scripts)
            {
                return page.Scripts.ToList();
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
                var taskId = Scripts(page).Where(p => p.Contains(text)).Select(p => Regex.Match(p, "setTaskResult\\('(\\w+)'").Groups[1].Value)
                    .LastOrDefault(p => p != "" && !_answered.Contains(page.GetHashCode() + ":" + p));
                if (taskId != null)
                {
                    _answered.Add(page.GetHashCode() + ":" + taskId);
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
                return (JArray)JObject.Parse(client.GetStringAsync(ClientHost.ServerUrl + "/odata/" + entitySet).Result)["value"];
            }
        }
    }
}

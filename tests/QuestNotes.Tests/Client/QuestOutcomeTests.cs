/*
 * Plays quest outcomes on a client page started by ClientHost, using helpers from QuestTests and
 * GameOverTests. Each action is a page.Call on a control id, and each result is awaited as a
 * script the page prints. The goblin test confirms empty actions and reactions round by round
 * until IsLost finds the lost-quest log line, then returns to the quest point. The session test
 * opens a session room through the client's message channel before it searches. The last test
 * finishes the herb quest, then returns to the herb quest's point.
 */
using System;
using System.Linq;
using System.Threading;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The quests' other outcomes: the goblin's scene lost in its own rounds, the search's session rooms, and the
    /// quest point after a completed quest.
    /// </summary>
    public class QuestOutcomeTests
    {
        [Fact]
        public void TheGoblinsAttacksKnockingThePartyOutAreGameOverAndReturnToTheQuestPoint()
        {
            var page = ClientHost.Start();
            GameOverTests.MeetTheDenGoblin(page, "Fallen");
            var actions = page.ControlId("thumbnailCover", "IsActionEditable");
            var reactions = page.ControlId("buttonDetail");

            // the player plots nothing and takes no reaction: the goblin's attacks (10d6) resolve round by round
            for (var round = 1; !IsLost(page); round++)
            {
                // Bounds the loop, so the test fails if the lost-quest log has not appeared by
                // round 9 instead of looping forever.
                Assert.True(round < 10);
                // Counting the scripts first lets WaitAfter look only at scripts printed after the
                // OK click, so an older action list cannot satisfy the wait.
                var count = page.Scripts.Count;
                // This searches from 0 and so all scripts, so the round number must follow the
                // loop counter: pass 1 waits for 'Round&nbsp;1'.
                QuestTests.WaitAfter(page, 0, "addSystemLog('Round&nbsp;" + round + "'");
                Thread.Sleep(500);
                page.Call(actions + ".buttonOK.OnClicked");
                QuestTests.WaitAfter(page, count, "Binder.bind", "ActionViewItems", "CharacterName");
                Thread.Sleep(300);
                page.Call(reactions + ".buttonOK.OnClicked");
                Thread.Sleep(1500);
            }
            var name = UserDataManager.Character.Name;
            page.WaitForScript("addSystemLog('", "ゴブリンは攻撃した。");
            page.WaitForScript("addSystemLog('", name + "に", "のダメージ");
            page.WaitForScript("addSystemLog('", name + "は[", "気絶]になった");
            page.WaitForScript("addSystemLog('パーティー全員が戦闘不能になりました・・・。'");
            // from is a script count, so the recovery and board waits below match only scripts
            // printed after the return.
            var from = GameOverTests.ReturnToQuestPoint(page);

            QuestTests.WaitAfter(page, from, "addSystemLog('" + name + "&nbsp;は全回復しました。'");
            QuestTests.WaitAfter(page, from, "PhoneGapSharp.Binder.bind", "ゴブリンの巣");
            Assert.StartsWith("board:quest-goblin--den@", UserDataManager.Character.Board.Id);
            Assert.False(UserDataManager.ActionManager.SceneState.CheckGameOver());
        }

        [Fact]
        public void TheSearchsSessionsListTheSessionRoomsOfTheServer()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("Sessioner" + Guid.NewGuid().ToString("N").Remove(6));
            var search = QuestTests.OpenQuestSearch(page);
            page.WaitForScript("bind" + search + ".CurrentScenarios", "ゴブリン退治");
            // a game master's session of the goblin quest (its room named by the scenario), as the game master's tool opens it
            UserDataManager.QuestNotesClient.SendMessage(new RoomMessage { Type = RoomMessageType.Create, Name = "quest-goblin", MaxCount = 4, IsSession = true });
            page.WaitForScript("divTitle').text('Room - quest-goblin')");

            page.SetBound(search, "SearchType", "Session");
            var count = page.Scripts.Count;
            page.Call(search + ".buttonSearch.OnClicked");
            var list = QuestTests.WaitAfter(page, count, "bind" + search + ".CurrentScenarios", "ゴブリン退治");
            // The herb quest has no session room, so a session search must not list it.
            Assert.DoesNotContain("薬草集め", list);
        }

        private static bool IsLost(ConsoleWebView.ConsoleWebView page)
        {
            // The page keeps printing while the list is read, so the lock guards the enumeration.
            lock (page.Scripts)
            {
                return page.Scripts.Any(p => p.Contains("addSystemLog('クエストに失敗しました。'"));
            }
        }

        [Fact]
        public void AfterACompletedQuestTheQuestPointShowsTheCharacter()
        {
            var page = ClientHost.Start();
            UserDataManager.ConfigData.IsEnableTutorial = false;
            var board = page.EnterBoardAsNewPlayer("Returner" + Guid.NewGuid().ToString("N").Remove(6));
            QuestTests.AcceptHerbQuest(page);
            var completion = QuestTests.FinishHerbQuest(page, board, 0);
            page.Call(completion + ".buttonOK.OnClicked");
            QuestTests.Answer(page, completion + "checkbox').prop('checked')", "false");
            page.WaitForScript("Binder.unbind('bind" + completion + "')");

            // Menu entry 6 shows the return buttons, and the quest-point return asks for
            // confirmation first.
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 6");
            page.Call(page.ControlId("buttonReturnStart") + ".buttonReturnQuest.OnClicked");
            var confirm = page.ControlId("divCheckbox", "buttonCancel");
            page.WaitForScript(confirm + "divMessage').text('");
            var count = page.Scripts.Count;
            page.Call(confirm + ".buttonOK.OnClicked");
            QuestTests.Answer(page, confirm + "checkbox').prop('checked')", "false");
            // The character should be placed at tip (1,5) of the herb quest's board.
            QuestTests.WaitAfter(page, count, ".moveTo(", "{\\\"X\\\":1,\\\"Y\\\":5}");
            QuestTests.WaitAfter(page, count, "addSystemLog('" + UserDataManager.Character.Name + "&nbsp;は全回復しました。'");
            Assert.True(UserDataManager.Character.IsVisible);
            Assert.StartsWith("board:quest-herb--forest@", UserDataManager.Character.Board.Id);
        }
    }
}

using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class TacticsTests
    {
        /// <summary>
        /// A new player walks to the goblin (WalkToGoblin) once the guide stands on the square
        /// </summary>
        private static string MeetGoblin(ConsoleWebView.ConsoleWebView page, out string actions)
        {
            // The name is "T" plus the first 6 hex digits of a new GUID, e.g. "T3f9a0c". This
            // gives a new player on each run.
            page.EnterBoardAsNewPlayer("T" + System.Guid.NewGuid().ToString("N").Remove(6));
            // Wait until the guide has been moved to (2,2) before taking the board.
            page.WaitForScript(".moveTo(", "{\\\"X\\\":2,\\\"Y\\\":2}");
            return WalkToGoblin(page, out actions);
        }

        /// <summary>
        /// From the square's (4,4), walks one tip a call to the door (9,4) and on the gate up to the goblin, whose
        /// meeting starts the scene, and waits for the hand. Returns the goblin's tag id; the action view of the tactics
        /// panel is given out.
        /// </summary>
        internal static string WalkToGoblin(ConsoleWebView.ConsoleWebView page, out string actions)
        {
            // This is the board control's id prefix, e.g. "c12_", taken from the script that
            // starts the board.
            var board = Regex.Match(page.WaitForScript(".initBoard("), "return (c\\d+_)\\.initBoard").Groups[1].Value;
            // The first five taps step along row 4 to the door at (9,4). The last four are made
            // only after the move to (6,4) is seen.
            foreach (var x in new[] { 5, 6, 7, 8, 9, 2, 3, 4, 5 })
            {
                if (x == 2)
                {
                    page.WaitForScript(".moveTo(", "{\\\"X\\\":6,\\\"Y\\\":4}");
                }
                page.Call(board + ".Tip_Clicked {\"X\":" + x + ",\"Y\":4}");
                // This gives each step time to be made before the next tap is sent.
                Thread.Sleep(900);
            }
            var goblin = page.ControlId("divName", "ゴブリン<");
            EventTests.Next(page, "ゴブリンが襲いかかってきた！");
            actions = page.ControlId("thumbnailCover", "IsActionEditable");
            page.WaitForScript("addSystemLog('Round&nbsp;1'");
            // The wait is at most 100 × 100 ms = 10 s. If the event is still running then, the
            // goblin is returned anyway.
            for (var i = 0; i < 100 && UserDataManager.EventManager.HasMainEvent; i++)
            {
                Thread.Sleep(100); // the hand is played once the meeting's event has ended
            }
            return goblin;
        }

        /// <summary>
        /// Double clicks the card of the hand named (a basic action), then the goblin's tag as its target
        /// </summary>
        private static void PlayCard(ConsoleWebView.ConsoleWebView page, string card, string target)
        {
            // The card's control id prefix is read from the script that writes its name.
            page.Call(Regex.Match(page.WaitForScript("spanName').text('" + card + "')"), "#(c\\d+_)spanName").Groups[1].Value + ".container.OnDoubleClicked");
            // A null target is for cards played with no target, such as the dodge.
            if (target != null)
            {
                page.Call(target + ".container.OnDoubleClicked");
            }
        }

        private static bool IsKnockedOut(ConsoleWebView.ConsoleWebView page)
        {
            // page.Scripts is read under its own lock, as everywhere in these tests.
            lock (page.Scripts)
            {
                return page.Scripts.Any(p => p.Contains("ゴブリンは[") && p.Contains("気絶]になった"));
            }
        }

        [Fact]
        public void TheGoblinIsFoughtRoundByRoundUntilItIsKnockedOutAndTheSceneEnds()
        {
            var page = ClientHost.Start();
            string actions;
            var goblin = MeetGoblin(page, out actions);
            var reactions = page.ControlId("buttonDetail");
            // The round < 20 assert keeps a goblin that is never knocked out from looping forever.
            for (var round = 1; !IsKnockedOut(page); round++)
            {
                Assert.True(round < 20);
                page.WaitForScript("addSystemLog('Round&nbsp;" + round + "'");
                PlayCard(page, "攻撃", goblin);
                page.Call(actions + ".buttonOK.OnClicked");
                // the reaction asked for: the goblin's attack, if it has one in the step's time line, is dodged
                var from = page.Scripts.Count;
                EventTests.WaitAfter(page, from, "Binder.bind", "ActionViewItems", "CharacterName");
                // This leaves time for the later binds, so the last goblin bind is the one taken.
                Thread.Sleep(300);
                string goblinsAction;
                lock (page.Scripts)
                {
                    goblinsAction = page.Scripts.Skip(from).LastOrDefault(p => p.Contains("Binder.bind") && p.Contains("CharacterName\\\":\\\"ゴブリン"));
                }
                if (goblinsAction != null)
                {
                    // The item's control id closes the bind script's self-calling function. Tap 0
                    // picks the first item.
                    page.Call(Regex.Match(goblinsAction, "'(c\\d+_)'\\);\\}\\)\\(\\);$").Groups[1].Value + ".Tap 0");
                    PlayCard(page, "回避", null);
                    page.WaitForScript("ReactionName','回避'");
                }
                page.Call(reactions + ".buttonOK.OnClicked");
                // The next round must start before the knockout check runs again.
                page.WaitForScript("addSystemLog('Round&nbsp;" + (round + 1) + "'");
            }
            page.WaitForScript("アクティブシーンが終了しました。");
            page.WaitForScript("addSystemLog('", "ゴブリンに", "のダメージ", "Image/Dice/d6-");
            page.WaitForScript(goblin + ".setKnockoutState(true)");
            // After the scene ends, the round is -1.
            page.WaitForScript("RoundChangeMessage", "Round\\\\\\\":-1");
        }

        [Fact]
        public void APlotThatNeedsMoreApThanLeftAsksFirstAndCancellingSendsNothing()
        {
            var page = ClientHost.Start();
            string actions;
            var goblin = MeetGoblin(page, out actions);
            PlayCard(page, "攻撃", goblin);
            // the plot names its target's tip as x,y
            Assert.Matches("TargetLocation\\\\\":\\\\\"\\d+,\\d+\\\\\"", page.WaitForScript("ActionViewItems", "攻撃"));
            // The first plot is given time to be listed before the second is played.
            Thread.Sleep(500);
            PlayCard(page, "攻撃", goblin);
            // Both attack plots must be listed before OK is pressed.
            page.WaitForScript("ActionViewItems", "攻撃", "},{", "攻撃");
            // The message found before OK is compared by reference with the one found after
            // cancelling.
            var sent = EventTests.WaitAfter(page, 0, "RoundActionMessage");
            page.Call(actions + ".buttonOK.OnClicked");
            page.CloseDialog("APが足りません。一部の行動がキャンセルされる可能性がありますがよろしいですか？", "buttonCancel");
            Thread.Sleep(1000);
            Assert.Same(sent, EventTests.WaitAfter(page, 0, "RoundActionMessage"));
        }
    }
}

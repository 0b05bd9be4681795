using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class EventTests
    {
        /// <summary>
        /// A new player steps next to the guide (3,3) and talks to her (a double click on her tag). Returns her tag's id.
        /// </summary>
        internal static string TalkToGuide(ConsoleWebView.ConsoleWebView page)
        {
            // A GUID's first six hex digits make a new player on each run.
            var board = page.EnterBoardAsNewPlayer("E" + Guid.NewGuid().ToString("N").Remove(6));
            var guide = page.ControlId("divName", "案内人ミーナ<");
            // The player's move to (2,2) is done before the click on (3,3).
            page.WaitForScript(".moveTo(", "{\\\"X\\\":2,\\\"Y\\\":2}");
            page.Call(board + ".Tip_Clicked {\"X\":3,\"Y\":3}");
            // This gives the step to (3,3) a second before the double click on the guide.
            Thread.Sleep(1000);
            page.Call(guide + ".container.OnDoubleClicked");
            return guide;
        }

        /// <summary>
        /// Reads the page of the message window that shows the text given on (its next button)
        /// </summary>
        internal static void Next(ConsoleWebView.ConsoleWebView page, string text)
        {
            // The window's control prefix is read from its showText script.
            page.Call(Regex.Match(page.WaitForScript(".showText('" + text), "(c\\d+_)\\.showText").Groups[1].Value + ".OnNext");
        }

        /// <summary>
        /// Waits until a script sent after the count given holds every text given, and returns the last such
        /// </summary>
        internal static string WaitAfter(ConsoleWebView.ConsoleWebView page, int from, params string[] texts)
        {
            // 200 tries, 50 ms apart, come to about 10 s before the timeout.
            for (var i = 0; i < 200; i++)
            {
                string script;
                lock (page.Scripts)
                {
                    // Scripts sent before from are skipped, so a match from an earlier talk does
                    // not count.
                    script = page.Scripts.Skip(from).LastOrDefault(p => texts.All(p.Contains));
                }
                if (script != null)
                {
                    return script;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no new script holds " + string.Join(", ", texts));
        }

        /// <summary>
        /// The guide's first talk up to her check: a choice, the name typed (Enter in the box, or its OK button, the box's
        /// value answered), and the check rolled (OK) with the dice that the seed given draws
        /// </summary>
        private static void AnswerGuide(ConsoleWebView.ConsoleWebView page, string option, string branch, string name, int seed, bool byButton = false)
        {
            Next(page, "ようこそ");
            Next(page, "町を案内しましょうか？");
            var choice = page.WaitForScript("Binder.bind", "\\\"EventId\\\":\\\"" + option + "\\\"");
            // The choice window's control id is the one that closes its binding script.
            page.Call(Regex.Match(choice, "'(c\\d+_)'\\);\\}\\)\\(\\);$").Groups[1].Value + ".Select \"|" + option + "\"");
            Next(page, branch);
            Next(page, "お名前を教えてください。");
            // 13 is the Enter key.
            page.Call(page.ControlId("textBox") + (byButton ? ".buttonOK.OnClicked" : ".textBox.OnKeyUp 13"));
            page.AnswerTask("textBox').val()", "|" + name);
            var check = Regex.Match(page.WaitForScript("spanStatus').text('感覚')"), "#(c\\d+_)spanStatus").Groups[1].Value;
            // read for the 2 s after which the check rolls for the characters no one plays (CheckBase.CheckStart):
            // pressed sooner, that roll is still pending when the next test starts
            Thread.Sleep(2000);
            // Seeded right before the roll, so the three dice drawn are the seed's.
            UserDataManager.Random = new Random(seed);
            page.Call(check + ".buttonOK.OnClicked");
            page.Call(Regex.Match(page.WaitForScript(".setResult(", "HitDices"), "(c\\d+_)\\.setResult").Groups[1].Value + ".buttonOK.OnClicked");
        }

        /// <summary>
        /// a seed whose first three d6 (not all alike, no critical or fumble) make a total below 9 (or not): the check of
        /// 感覚 (bonus 0) against 9 fails (or succeeds)
        /// </summary>
        private static int Seed(bool isFailure)
        {
            // First throws if no seed below 100 fits.
            return Enumerable.Range(0, 100).First(p =>
            {
                var random = new Random(p);
                var dices = new[] { random.Next(1, 7), random.Next(1, 7), random.Next(1, 7) };
                // Example: 2, 3 and 3 make 8, below 9, which is a failure. 3, 3 and 3 are skipped
                // as all alike.
                return dices.Distinct().Count() > 1 && (dices.Sum() < 9) == isFailure;
            });
        }

        [Fact]
        public void TheGuidesTalkTakesTheChoiceAndTheRollAndGreetsByTheNameKept()
        {
            var page = ClientHost.Start();
            var guide = TalkToGuide(page);
            using var other = new ClientHost.SecondClient();
            var board = other.EnterBoardAsNewPlayer("O" + Guid.NewGuid().ToString("N").Remove(6));
            // Both players are logged in before the talk goes on.
            other.WaitForScript(".LoginCount',2)");
            AnswerGuide(page, "guide-yes", "広場の東に門があり", "Alice", Seed(false));

            page.WaitForScript("_contentText\\\"> <div>判定に成功しました<br />目標値：9");
            Next(page, "門の先の草むらにゴブリンが潜んでいる");
            page.WaitForScript("addSystemLog('", "が[Alice]を入力しました");
            page.WaitForScript("VariableMessage", "\\\\\\\"Value\\\\\\\":\\\\\\\"Alice\\\\\\\"");
            Assert.Equal("Alice", UserDataManager.VariableManager.Get("visitor"));
            Thread.Sleep(500);
            page.Call(guide + ".container.OnDoubleClicked");
            Next(page, "おかえりなさい、Alice&nbsp;さん。");
            // the name is the first player's own: the other player, who gave none, gets the first talk
            QuestTests.Walk(other, board, new[] { 4, 3, 3, 2 });
            other.Call(other.ControlId("divName", "案内人ミーナ<") + ".container.OnDoubleClicked");
            other.WaitForScript(".showText('ようこそ");
        }

        [Fact]
        public void RefusingNamingNothingAndFailingTheRollTakeTheOtherBranchesAndTheFirstTalkComesAgain()
        {
            var page = ClientHost.Start();
            var guide = TalkToGuide(page);
            AnswerGuide(page, "guide-no", "わかりました。困ったらいつでも声をかけてくださいね。", "", Seed(true), true);

            page.WaitForScript("addSystemLog('", "は何も入力しませんでした。");
            page.WaitForScript("_contentText\\\"> <div>判定に失敗しました");
            Next(page, "噂話は人混みの声にかき消されてしまった。");
            Thread.Sleep(500);
            // Counted before the talk, so WaitAfter sees only the talk's own scripts.
            var from = page.Scripts.Count;
            page.Call(guide + ".container.OnDoubleClicked");
            WaitAfter(page, from, ".showText('ようこそ");
        }

        [Fact]
        public void PressingTheNoticeControlShowsItsMessage()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("N" + Guid.NewGuid().ToString("N").Remove(6));
            page.WaitForScript("lean-noticecontainer').text('掲示板')");
            page.WaitForScript(".moveTo(", "{\\\"X\\\":6,\\\"Y\\\":2}");
            page.Call("lean-notice.container.OnClicked");
            Next(page, "【掲示板】東の門の先でゴブリンが目撃されています。");
            page.WaitForScript("addSystemLog('【掲示板】");
        }
    }
}

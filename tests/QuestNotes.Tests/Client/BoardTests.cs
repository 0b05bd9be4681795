/*
 * xUnit tests that drive the client through ClientHost's console web view. They call control
 * handlers by their generated ids, wait for the scripts the program emits, and check the state
 * held in UserDataManager. Most tests enter the square board as a new player with a unique name.
 * Several open a SecondClient to see what another player sees, and its disposal at the end of the
 * using block is what the login count checks later rely on. The private helpers poll with
 * WaitUntil, for about 10 seconds, for board entry, a walk's end or a login count. Board ids are
 * compared by suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Media;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class BoardTests
    {
        [Fact]
        public void ANewCharacterEntersTheHomePointsBoard()
        {
            var page = ClientHost.Start();
            // the tutorials not yet asked about
            UserDataManager.ConfigData.IsEnableTutorial = null;
            // With the tutorial flag unset and no tutorial recorded, entering the board raises the
            // question that the dialog close below answers.
            UserDataManager.ConfigData.TutorialSet.Clear();
            // The name is the prefix plus the first six hex digits of a new GUID, so players from
            // repeated runs do not share a name.
            var board = page.EnterBoardAsNewPlayer("Board" + System.Guid.NewGuid().ToString("N").Remove(6));

            Assert.NotEmpty(board);
            page.WaitForScript("_spanScenarioName').text('リーン')");
            Assert.EndsWith("board:lean--square", UserDataManager.Character.Board.Id);
            // OK to 「チュートリアルを表示しますか？」 shows that screen's tutorial in a dialog
            var from = page.Scripts.Count;
            page.CloseDialog("チュートリアルを表示しますか？", "buttonOK");
            // The regex takes what lies between html(' and ') in the matching script, and the
            // assertion requires it to be one of the TutorialType descriptions.
            var text = Regex.Match(EventTests.WaitAfter(page, from, "_contentText').html('"), "html\\('(.*)'\\)").Groups[1].Value;
            Assert.Contains(text, Enum.GetValues<TutorialType>().Select(p => DescriptionAttribute.GetText(p)));
            // Cancel: no tutorials from then on, and the one asked for is over
            UserDataManager.ConfigData.IsEnableTutorial = null;
            from = page.Scripts.Count;
            System.Threading.Tasks.Task asked = null;
            // ShowTutorial is started on the client's context, and its task is kept so the test
            // can see when the cancel has been handled.
            TaskContext.RunOnContext(() => asked = QuestNotesCommon.Utility.TutorialUtility.ShowTutorial(TutorialType.ChatCommand));
            EventTests.WaitAfter(page, from, "_contentText').html('チュートリアルを表示しますか？");
            page.Call(page.ControlId("contentText") + ".buttonCancel.OnClicked");
            // SpinUntil gives up after 10 seconds and returns false, which fails the test if the
            // cancel never completes the task.
            Assert.True(SpinWait.SpinUntil(() => asked != null && asked.IsCompleted, 10000));
            Assert.False(UserDataManager.ConfigData.IsEnableTutorial);
            UserDataManager.ConfigData.IsEnableTutorial = null;
            WaitForBoard("board:lean--square");
            Assert.Empty(page.Errors);
        }
    

        [Fact]
        public void TwoPlayersOnTheSameBoardSeeEachOther()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("One" + System.Guid.NewGuid().ToString("N").Remove(6));
            // Disposing the second client at the end of this block leaves only this page on the
            // board, which WaitForLoginCount(page, 1) waits for.
            using (var other = new ClientHost.SecondClient())
            {
                var name = "Two" + System.Guid.NewGuid().ToString("N").Remove(6);
                other.EnterBoardAsNewPlayer(name);
                // The page's scripts carry the second player's name once that player's entry
                // reaches it.
                page.WaitForScript(name);
                // 両方のボード情報にログイン数が出て、相手は盤面にログインしている
                page.WaitForScript(".LoginCount',2)");
                other.WaitForScript(".LoginCount',2)");
                Assert.Contains(UserDataManager.Scene.GetAttendCharacters(), p => p.Name == name && p.IsLogin);
            }
            WaitForLoginCount(page, 1);
        }

        [Fact]
        public void TheBoardShowsItsTipsItsCharactersAndAsksForItsMusic()
        {
            var page = ClientHost.Start();
            var name = NewName("Tips");
            var board = page.EnterBoardAsNewPlayer(name);

            // The initBoard script carries one LocationX per tip, so exactly 100 tips are expected
            // in it.
            Assert.Equal(100, Regex.Matches(page.WaitForScript(board + ".initBoard("), "LocationX").Count);
            page.WaitForScript(board + ".changeColor(9,4,");
            page.WaitForScript("PhoneGapSharp.Binder.bind", "\\\"Name\\\":\\\"" + name + "\\\"");
            // The player's character is placed on (4,4) and another object on (2,2), the tip where
            // the blocking test finds the guide.
            page.WaitForScript(".moveTo(", At(4, 4));
            page.WaitForScript(".moveTo(", At(2, 2));
            page.WaitForScript("_spanName').text('案内人ミーナ')");
            // The sound manager's active media are read through its private field by reflection,
            // so the default BGM's source path can be compared.
            var media = (Dictionary<string, MediaItemBase>)typeof(SoundManagerBase)
                .GetField("_activeMediaItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UserDataManager.SoundManager);
            Assert.Equal("https://www.game-host.example/sound/lean-square.mp3", media[SoundManagerBase.DefaultBgmId].GetSourcePath());
            WaitForBoard("board:lean--square");
            Assert.Empty(page.Errors);
        }

        [Fact]
        public void AMoveOnTheBoardIsSeenByTheOtherPlayer()
        {
            var page = ClientHost.Start();
            var board = Enter(page, "Walk");
            using (var other = new ClientHost.SecondClient())
            {
                other.EnterBoardAsNewPlayer(NewName("See"));
                other.WaitForScript(".LoginCount',2)");
                // Tip_Clicked takes the target tip as JSON, and the second client must then
                // receive the moveTo to (6,4).
                page.Call(board + ".Tip_Clicked {\"X\":6,\"Y\":4}");

                other.WaitForScript(".moveTo(", At(6, 4));
            }
            WaitForLoginCount(page, 1);
            // WalkEnd waits until the move has finished before reading the character's tip.
            Assert.Equal((6, 4), WalkEnd());
            Assert.Empty(page.Errors);
        }

        [Fact]
        public void TheDoorLeadsToTheGateAndReturningBringsTheCharacterHome()
        {
            var page = ClientHost.Start();
            var board = Enter(page, "Door");
            using (var other = new ClientHost.SecondClient())
            {
                other.EnterBoardAsNewPlayer(NewName("Stay"));
                other.WaitForScript(".LoginCount',2)");

                // (9,4) is the door: walking onto it moves the character to the gate board, and
                // the other client's count falls to 1 as the page leaves the square.
                page.Call(board + ".Tip_Clicked {\"X\":9,\"Y\":4}");
                WaitForBoard("board:lean--gate");
                WaitForLoginCount(other, 1);

                Return(page, "buttonReturnHome");
                WaitForBoard("board:lean--square");
                // Returning home puts the character back on (4,4), and the other client's count
                // returns to 2.
                Assert.Equal((4, 4), WalkEnd());
                WaitForLoginCount(other, 2);
            }
            // The second round runs with no other player and returns by the quest point button,
            // which shows the cancellation message.
            page.Call(board + ".Tip_Clicked {\"X\":9,\"Y\":4}");
            WaitForBoard("board:lean--gate");
            Return(page, "buttonReturnQuest");
            WaitForBoard("board:lean--square");
            page.WaitForScript("_divMessage').text('クエストポイントに戻ると、クエストがキャンセルされます。')");
            Assert.Empty(page.Errors);
        }

        [Fact]
        public void AMoveToATipOutOfTheBoardEndsAtItsEdge()
        {
            var page = ClientHost.Start();
            var board = Enter(page, "Far");

            // Y 15 lies past the board. The walk ends at Y 9 on the last row with X unchanged.
            page.Call(board + ".Tip_Clicked {\"X\":4,\"Y\":15}");

            page.WaitForScript(".moveTo(", At(4, 9));
            Assert.Equal((4, 9), WalkEnd());
        }

        [Fact]
        public void AnotherCharactersTipBlocksTheWay()
        {
            var page = ClientHost.Start();
            var board = Enter(page, "Block");
            // The guide stands on (2,2) before any move is made.
            page.WaitForScript(".moveTo(", At(2, 2));

            // The walk towards (1,1) passes (2,2), so it ends one tip short at (3,3).
            page.Call(board + ".Tip_Clicked {\"X\":1,\"Y\":1}");
            page.WaitForScript(".moveTo(", At(3, 3));
            Assert.Equal((3, 3), WalkEnd());

            // Clicking the occupied tip does not move the character. The log asks for a target to
            // be chosen and the guide's data is bound, and the position stays at (3,3).
            page.Call(board + ".Tip_Clicked {\"X\":2,\"Y\":2}");
            page.WaitForScript("addSystemLog('複数の対象があるので、表示されているタグから選択してください。'");
            page.WaitForScript("PhoneGapSharp.Binder.bind", "\\\"Name\\\":\\\"案内人ミーナ\\\"");
            Assert.Equal((3, 3), WalkEnd());
        }

        [Fact]
        public void ANavigationWaitsForTheServersEcho()
        {
            var page = ClientHost.Start();
            Enter(page, "Echo");

            // ページの処理中は折り返しが届いても処理されない: 要求だけでは移動しない
            TaskContext.RunOnContext(() =>
            {
                UserDataManager.BoardNavigator.NavigateRequest("board:lean--gate", false);
                page.WaitForScript("QuestNotesCommon.Message.NavigateMessage", "board:lean--gate");
                // The half-second pause gives the server's echo time to arrive, so the checks
                // below show that it is held back while this block runs.
                Thread.Sleep(500);
                Assert.EndsWith("board:lean--square", UserDataManager.Character.Board.Id);
                Assert.True(UserDataManager.Character.CharacterBase.PlayerCharacter.IsNavigateRequesting());
                Assert.False(UserDataManager.MainView.IsEnabledBoard);
            });
            // Once the block returns, the held echo is processed and the character reaches the
            // gate.
            WaitForBoard("board:lean--gate");
            Assert.False(UserDataManager.Character.CharacterBase.PlayerCharacter.IsNavigateRequesting());
        }

        /// <summary>
        /// a new player on the square, its join answered (the board view's id)
        /// </summary>
        private static string Enter(ConsoleWebView.ConsoleWebView page, string prefix)
        {
            var board = page.EnterBoardAsNewPlayer(NewName(prefix));
            WaitForBoard("board:lean--square");
            return board;
        }

        private static string NewName(string prefix)
        {
            // The prefix plus the first six hex characters of a new GUID.
            return prefix + Guid.NewGuid().ToString("N").Remove(6);
        }

        /// <summary>
        /// the argument of a board object's moveTo to the tip given
        /// </summary>
        private static string At(int x, int y)
        {
            // Builds the escaped JSON found inside script strings. For example, At(6, 4) gives
            // {\"X\":6,\"Y\":4}, with the backslashes included.
            return "{\\\"X\\\":" + x + ",\\\"Y\\\":" + y + "}";
        }

        /// <summary>
        /// where the player's character stands once its walk is over
        /// </summary>
        private static (int, int) WalkEnd()
        {
            // The scene object of the player's own character, looked up by its id.
            var boardObject = UserDataManager.Scene.GetBoardObject(UserDataManager.Character.Id);
            WaitUntil(() => !boardObject.IsMoving);
            return (boardObject.Location.X, boardObject.Location.Y);
        }

        /// <summary>
        /// the character has joined the board and sees its objects
        /// </summary>
        private static void WaitForBoard(string boardId)
        {
            // Needs all three: a board whose id ends with boardId, an enabled board view, and a
            // scene object for each object in BoardData. The ?? "" keeps a null id from throwing
            // while the board is still loading.
            WaitUntil(() => UserDataManager.Character.Board != null && (UserDataManager.Character.Board.Id ?? "").EndsWith(boardId)
                && UserDataManager.MainView.IsEnabledBoard
                && UserDataManager.BoardData.ObjectList.All(p => UserDataManager.Scene.GetBoardObject(p.PrivateId.GetActualValue()) != null));
        }

        /// <summary>
        /// the config panel's system tab: return home or to the quest point, confirmed without a review
        /// </summary>
        internal static void Return(ConsoleWebView.ConsoleWebView page, string button)
        {
            var from = page.Scripts.Count;
            // Menu index 6 opens the config panel.
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 6");
            // one tap opens the config, after a board change too
            Assert.Matches("initPanel|replace", EventTests.WaitAfter(page, from, page.ControlId("panelRoot") + "."));
            page.Call(page.ControlId(button) + "." + button + ".OnClicked");
            // The confirmation view is found through its checkbox element.
            var confirm = page.ControlId("divCheckbox");
            // The OK handler reads the checkbox as a page task, which the next line answers with
            // false.
            page.Call(confirm + ".buttonOK.OnClicked");
            page.AnswerTask(confirm + "checkbox').prop('checked')", "false");
        }

        /// <summary>
        /// the board info's count of the players on the board, as last bound
        /// </summary>
        private static void WaitForLoginCount(ConsoleWebView.ConsoleWebView page, int count)
        {
            WaitUntil(() =>
            {
                // Scripts is locked here as in the other readers, so the list is not read while a
                // script is being added to it.
                lock (page.Scripts)
                {
                    // Only the most recent LoginCount script counts, so a 2 followed by a 1
                    // satisfies a wait for 1. The ?? "" covers the case where no such script has
                    // been sent yet.
                    return (page.Scripts.LastOrDefault(p => p.Contains(".LoginCount',")) ?? "").Contains(".LoginCount'," + count + ")");
                }
            });
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Up to 200 checks 50 ms apart, about 10 seconds. The final assertion evaluates the
            // condition once more, so a timeout fails the test.
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}

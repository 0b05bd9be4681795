/*
 * Drives the footer's log on pages started by ClientHost: two players on one board exchange a
 * board message, a dice roll, a stamp and a private message that opens a thread, and an empty text
 * is refused before anything is sent. OpenLog switches on direct chat from anyone in the config
 * and then returns to the log; Say sets the target and text bindings and presses send.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// No collection attribute is needed here: the assembly attribute in ClientHost already runs
    /// every test one after another.
    /// </summary>
    public class ChatTests
    {
        /// <summary>
        /// The footer's log (0) with its chat line; direct chat from anyone is switched on in the config (6, tab 基本).
        /// Returns the log view's id.
        /// </summary>
        private static string OpenLog(ConsoleWebView.ConsoleWebView page)
        {
            // Footer index 6 is the config and tab 1 its 基本 tab; the setting is bound while that
            // view is open, and the log (0) is opened last.
            var footer = page.ControlId("menu");
            page.Call(footer + ".OnSelectionChanged 6");
            page.Call(page.ControlId("items", "基本") + ".OnSelectionChanged 1");
            page.SetBound(page.ControlId("selectEnableDirectChat"), "IsEnabledDirectChatFromAnyone", "true");
            page.Call(footer + ".OnSelectionChanged 0");
            // ControlId takes the last control whose template holds imgSend, which is the log just
            // opened.
            return page.ControlId("imgSend");
        }

        private static void Say(ConsoleWebView.ConsoleWebView page, string log, string target, string text)
        {
            // Both values are strings and so carry the leading '|'; an empty target speaks to the
            // whole board.
            page.SetBound(log, "Target", "|" + target);
            page.SetBound(log, "CurrentText", "|" + text);
            page.Call(log + ".imgSend.OnClicked");
        }

        [Fact]
        public void TwoPlayersTalkOnTheBoardRollDiceSendStampsAndTalkPrivatelyInAThread()
        {
            var page = ClientHost.Start();
            // Each name is made unique with the first six hex digits of a GUID, because the server
            // stays up for the whole test run.
            var one = "Chat" + Guid.NewGuid().ToString("N").Remove(6);
            page.EnterBoardAsNewPlayer(one);
            using (var other = new ClientHost.SecondClient())
            {
                var two = "Talk" + Guid.NewGuid().ToString("N").Remove(6);
                other.EnterBoardAsNewPlayer(two);
                // The first page waits until the second player's name has been printed before
                // either log is opened.
                page.WaitForScript(two);
                var log = OpenLog(page);
                var otherLog = OpenLog(other);

                page.SetBound(log, "CurrentText", "|he");
                // Typing alone, without sending, shows the other player the writer's status line.
                other.WaitForScript("bind" + otherLog + ".WritingStatusText','" + one + "が入力中です。'");
                Say(page, log, "", "hello");
                other.WaitForScript(".addMessage(", one + "&nbsp;:&nbsp;hello','Board'");
                // the speaker's tag shows it in its conversation view, on the page by then
                var said = other.WaitForScript(".addMessage('hello'");
                lock (other.Scripts)
                {
                    // The c-number prefix of the view that received the message; its div has to
                    // appear in an earlier script than the one that adds the message.
                    var view = Regex.Match(said, "return (c\\d+_)\\.addMessage").Groups[1].Value;
                    Assert.InRange(other.Scripts.FindIndex(p => p.Contains("<div id=\\\"" + view + "\\\"")), 0, other.Scripts.IndexOf(said) - 1);
                }
                // 盤面の発言は10秒に一度: ダイスはもう一人が振る
                Say(other, otherLog, "/dice", "2d6");
                // The other player rolls, and the page sees a dice roll line with a d6 image and
                // the Dice tag.
                page.WaitForScript(".addMessage('" + two + "のダイスロール&nbsp;:&nbsp;(2d6)", "Image/Dice/d6-", "'Dice'");
                page.Call(log + ".imgStamp.OnClicked");
                // The third icon (index 2) is chosen, and the other client sees it as stamp/3.png.
                page.Call(page.ControlId("container", "Icons") + ".SelectAt 2");
                other.WaitForScript(".addMessage(", "stamp/3.png");

                Say(page, log, two, "secret");
                other.WaitForScript(".addMessage('(From&nbsp;" + one + "&nbsp;:&nbsp;secret)','Private')");
                // Clicking the description opens the private thread: the message shows under the
                // speaker's name, and the log's target becomes that speaker.
                other.Call(other.ControlId("divDescription") + ".container.OnClicked");
                other.WaitForScript(".addMessage('secret','" + one + "'");
                other.WaitForScript("bind" + otherLog + ".TargetName','" + one + "'");
                // 一覧で全体に戻すと盤面のログだけが見える
                other.Call(otherLog + ".listView.OnSelectionChanged 0");
                other.WaitForScript("bind" + otherLog + ".TargetName','全体'");
                other.WaitForScript(otherLog + ".changeVisible('divConversation','collapse')");
            }
        }

        [Fact]
        public void AnEmptyMessageIsNotSent()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("Empty" + Guid.NewGuid().ToString("N").Remove(6));
            var log = OpenLog(page);

            Say(page, log, "", "");

            page.WaitForScript(".addSystemLog('テキストを入力してください'");
            // Once the system log appears, no printed script holds a ChatMessage, so nothing was
            // sent out.
            Assert.DoesNotContain(page.Scripts.ToArray(), p => p.Contains("Message.ChatMessage"));
        }
    }
}

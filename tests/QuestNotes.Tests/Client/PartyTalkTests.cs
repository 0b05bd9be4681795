/*
 * Tests party features with clients logged in as the server's players. MakeParty creates a party
 * on the community panel, invites the other player from the board tab's character list, and has
 * the invitee accept in a dialog. One test sends a /party message and checks that both members
 * receive it and a third player does not. The other test tries level sync on the public board,
 * where it is refused, then syncs on the inn's private room, which is a board per party, and
 * cancels the sync. Each test ends with both members leaving, because the server keeps a party
 * past its players' logins.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The party: talk in the party and level sync, with the server's players (GameState.Veterans)
    /// </summary>
    public class PartyTalkTests
    {
        /// <summary>
        /// veteran1 (the page) makes a party on the community panel and invites veteran2 (the other) from its menu on
        /// the board tab; the other accepts
        /// </summary>
        private static void MakeParty(ConsoleWebView.ConsoleWebView page, ConsoleWebView.ConsoleWebView other)
        {
            var tabs = page.ControlId("items", "パーティー");
            page.Call(tabs + ".OnSelectionChanged 2");
            var manager = page.ControlId("butonCreate");
            page.Call(manager + ".butonCreate.OnClicked");
            // This answers the client's read of the party name box with the name.
            page.AnswerTask(manager + "textBox", "|アランの一行");
            page.WaitForScript("addSystemLog('パーティーを作成しました。");
            page.Call(tabs + ".OnSelectionChanged 0");
            // The list's id is found under the control of the board name span, so the list taken
            // is the board's character list and not another list view.
            var list = page.ControlId("listView", page.ControlId("spanBoardName") + "containercharacterListView");
            var script = page.WaitForScript("bind" + list, "\\\"Name\\\":\\\"古参ベル\\\"");
            // Names are read from the bound JSON in row order, so IndexOf gives 古参ベル's row. The
            // name is present because the wait above matched it.
            var names = Regex.Matches(script, "\\\\\"Name\\\\\":\\\\\"([^\\\\]*)\\\\\"").Cast<Match>().Select(p => p.Groups[1].Value).ToList();
            page.Call(list + ".listView.OnSelectionChanged " + names.IndexOf("古参ベル"));
            page.Call(list + ".listView.OnDoubleClicked");
            // The double click opens the chosen character's menu; its party button sends the
            // invitation that the other client accepts next.
            page.Call(page.ControlId("buttonTrade") + ".buttonParty.OnClicked");
            other.CloseDialog("古参アランからパーティー「アランの一行」への参加申請されました。", "buttonOK");
            // The invitee knows it has joined when a binding of the items lists both members.
            other.WaitForScript("bindc", ".Items',", "古参アラン", "古参ベル");
        }

        /// <summary>
        /// The player leaves its party (community panel, tab パーティー): the server keeps a party past its players' logins
        /// </summary>
        private static void LeaveParty(ConsoleWebView.ConsoleWebView page)
        {
            // Menu 4 is the community panel; the party tab is then opened on it as MakeParty does.
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 4");
            page.Call(page.ControlId("items", "パーティー") + ".OnSelectionChanged 2");
            page.Call(page.ControlId("butonCreate") + ".butonLeave.OnClicked");
            page.WaitForScript("addSystemLog('パーティーから離脱しました。");
        }

        [Fact]
        public void APartyMessageReachesTheOtherMemberAndNotAPlayerOutsideTheParty()
        {
            var page = ClientHost.Start();
            CommunityTests.LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            using (var outsider = new ClientHost.SecondClient())
            {
                CommunityTests.LoginAs(other, "veteran2");
                CommunityTests.LoginAs(outsider, "novice1");
                MakeParty(page, other);
                // Both clients switch to menu 0, where the log with its send button is.
                other.Call(other.ControlId("menu") + ".OnSelectionChanged 0");
                page.Call(page.ControlId("menu") + ".OnSelectionChanged 0");
                var log = page.ControlId("imgSend");

                // Target /party sends the text to the party and not to the board.
                page.SetBound(log, "Target", "|/party");
                page.SetBound(log, "CurrentText", "|集合しよう");
                page.Call(log + ".imgSend.OnClicked");

                // パーティーの発言はログに種類(Party)で、発言者のタグに顔つきで出る
                other.WaitForScript(".addMessage('集合しよう','Party')");
                page.WaitForScript(".addMessage('集合しよう','Party')");
                // Both members had already received the message, so the outsider's scripts are
                // checked as a snapshot taken now.
                Assert.DoesNotContain(outsider.Scripts.ToArray(), p => p.Contains("集合しよう"));
                // Leaving here stops the server-kept party from carrying into later tests run with
                // the same players.
                LeaveParty(other);
                LeaveParty(page);
            }
        }

        /// <summary>
        /// The character panel's level sync (footer 1): its menu lists the check points the character has reached, the
        /// first is chosen
        /// </summary>
        private static void ChooseLevelSync(ConsoleWebView.ConsoleWebView page)
        {
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 1");
            page.Call(page.ControlId("buttonLevelSync") + ".buttonLevelSync.OnClicked");
            // Select 0 takes the first check point in the list.
            page.Call(page.ControlId("container", ".SyncList") + ".Select 0");
        }

        [Fact]
        public void LevelSyncToACheckPointIsRefusedOnThePublicBoardAndTakenOnThePartysPrivateBoard()
        {
            var page = ClientHost.Start();
            CommunityTests.LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                CommunityTests.LoginAs(other, "veteran2");
                MakeParty(page, other);
                ChooseLevelSync(page);
                // The list holds only LV5, and choosing it on the public board is refused with a
                // log.
                page.WaitForScript("\\\"SyncList\\\":[\\\"LV5\\\"]");
                page.WaitForScript(".addSystemLog('パブリックボードではレベルシンクを変更できません。'");

                // 宿屋の個室はパーティーごとのボード
                page.Call("lean-inn.container.OnClicked");
                // The private room is awaited before syncing again, so the second try runs on the
                // party's board.
                page.WaitForScript("宿屋の個室");
                ChooseLevelSync(page);
                page.CloseDialog("LV5(100CP)にレベルシンクしますか？", "buttonOK");

                page.WaitForScript(".addSystemLog('レベル5(CP100)にレベルシンクしました。'");
                other.WaitForScript(".addSystemLog('古参アランがレベル5(CP100)にレベルシンクしました。'");
                // The sync to LV5 sets the actual level to 5 and changes the character's default
                // stats.
                Assert.Equal(5, UserDataManager.Character.ActualLevel);
                Assert.Equal(10, UserDataManager.Character.Default.Strength);
                // もう一度押すと解除
                page.Call(page.ControlId("buttonLevelSync") + ".buttonLevelSync.OnClicked");
                // A second press on the same button offers to cancel the sync instead of choosing
                // a check point.
                page.CloseDialog("レベルシンクを解除しますか？", "buttonOK");
                page.WaitForScript(".addSystemLog('レベルシンクを解除しました。'");
                other.WaitForScript(".addSystemLog('古参アランがレベルシンクを解除しました。'");
                // An actual level of 0 shows that no sync is in force after the cancel.
                Assert.Equal(0, UserDataManager.Character.ActualLevel);
                LeaveParty(other);
                LeaveParty(page);
            }
        }
    }
}

/*
 * Tests of two players interacting: mail, trade, party, friends, blocks and chat rooms. Each test
 * logs clients in as shipped characters and presses controls found by their generated ids. It then
 * waits for the scripts each client emits and answers the page tasks that read input values. The
 * private helpers cover the recurring steps: logging in, opening panels and tabs, selecting
 * entries of bound lists, starting trades and creating or joining rooms. Item counts and money are
 * read from UserDataManager, and the trade arithmetic shows that this is the started page's
 * character.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesClientHtml.View.Main.Window.Party;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// Mail, community and trade between two players: the program started here and a second client, each
    /// logged in as one of the server's characters (GameState.Veterans: two of level 5, a novice of level 1).
    /// </summary>
    public class CommunityTests
    {
        private const string Alan = "古参アラン";

        private const string Bell = "古参ベル";

        /// <summary>
        /// A shipped player logs in with its id and password, enters the board, opens the community panel (answering whether to
        /// show the tutorials: no) and its board tab lists the characters there
        /// </summary>
        internal static void LoginAs(ConsoleWebView.ConsoleWebView page, string userId)
        {
            // Only the started page has its stored user id deleted and its tutorial flag cleared.
            // The login view then opens, and the tutorial question comes up when the community
            // panel opens at the end.
            if (!(page is ClientHost.SecondClient))
            {
                UserDataManager.StorageManager.Delete("userId");
                UserDataManager.ConfigData.IsEnableTutorial = null;
            }
            var login = page.ShowLoginView();
            page.Call(login + ".divSwitch.OnClicked");
            // The password is the user id as well. Bound text values in these tests carry a
            // leading |.
            page.SetBound(login, "UserId", "|" + userId);
            page.SetBound(login, "Password", "|" + userId);
            page.Call(login + ".Login");
            var select = page.ControlId("characterSlot1Div");
            // Waits until the character list holds slot 0 of the user, written userId@0, before
            // selecting it.
            page.WaitForScript("Characters", userId + "@0\\\"");
            page.Call(select + ".Select \"|" + userId + "@0\"");
            page.Call(select + ".buttonOK.OnClicked");
            page.WaitForScript(".initBoard(");
            // Panel 4 is the community panel. Opening it asks the tutorial question, which is
            // answered with cancel.
            OpenPanel(page, 4);
            page.CloseDialog("チュートリアルを表示しますか？", "buttonCancel");
        }

        private static void OpenPanel(ConsoleWebView.ConsoleWebView page, int index)
        {
            page.Call(page.ControlId("menu") + ".OnSelectionChanged " + index);
        }

        /// <summary>
        /// Selects the entry whose text (Name, ActualName, …) is given in the list last bound with it
        /// </summary>
        private static void Select(ConsoleWebView.ConsoleWebView page, string listViewId, string member, string text)
        {
            // Waits for a bind script of the list that holds member:text, then selects the first
            // index of text among that member's values in the same script. For example, Names [A,
            // B] with text B selects 1.
            var script = page.WaitForScript("bind" + listViewId, "\\\"" + member + "\\\":\\\"" + text + "\\\"");
            page.Call(listViewId + ".listView.OnSelectionChanged " + Texts(script, member).IndexOf(text));
        }

        /// <summary>
        /// The texts of a member in the entries of a list that a script binds
        /// </summary>
        private static List<string> Texts(string script, string member)
        {
            // Matches the escaped "member":"value" pairs inside a script's string and captures
            // each value up to the next backslash.
            return Regex.Matches(script, "\\\\\"" + member + "\\\\\":\\\\\"([^\\\\]*)\\\\\"").Cast<Match>().Select(p => p.Groups[1].Value).ToList();
        }

        /// <summary>
        /// The menu of a character in a list of the community panel (a double click on it): by default the board tab's
        /// </summary>
        private static string OpenMenu(ConsoleWebView.ConsoleWebView page, string name, string holder = "spanBoardName")
        {
            // The list is found through its holder's id followed by containercharacterListView.
            // With containerpartyManagerView as the holder, the same helper opens the menu from
            // the party tab.
            var list = page.ControlId("listView", page.ControlId(holder) + "containercharacterListView");
            Select(page, list, "Name", name);
            page.Call(list + ".listView.OnDoubleClicked");
            // The menu that the double click opened is identified by its trade button.
            return page.ControlId("buttonTrade");
        }

        /// <summary>
        /// The item selector that a button opened: an item chosen
        /// </summary>
        private static void PickItem(ConsoleWebView.ConsoleWebView page, string name)
        {
            var selector = page.ControlId("buttonGet");
            // The selector's list is matched on ActualName, the item's name as the list shows it.
            Select(page, page.ControlId("listView", selector + "containerlistView"), "ActualName", name);
            page.Call(selector + ".buttonGet.OnClicked");
        }

        /// <summary>
        /// The page asks the other for a trade from the other's menu, the other accepts, and both trade windows open
        /// </summary>
        private static string[] StartTrade(ConsoleWebView.ConsoleWebView page, string name, ConsoleWebView.ConsoleWebView other, string otherName)
        {
            page.Call(OpenMenu(page, otherName) + ".buttonTrade.OnClicked");
            other.CloseDialog(name + "からトレードを申請されました。", "buttonOK");
            // Page first, then the other: the id of each side's trade window, found through its
            // money input.
            return new[] { page.ControlId("inputMoney"), other.ControlId("inputMoney") };
        }

        /// <summary>
        /// An item and money offered in the trade window, and the offer sent
        /// </summary>
        private static void Offer(ConsoleWebView.ConsoleWebView page, string trade, string item, int money)
        {
            page.Call(trade + ".buttonAdd.OnClicked");
            PickItem(page, item);
            // The money is set as a plain number, without the leading | used for text values.
            page.SetBound(trade, "MoneyOwn", money.ToString());
            page.Call(trade + ".buttonOrder.OnClicked");
        }

        /// <summary>
        /// The config panel's tab given (0 システム, 1 基本, 2 ブロック); returns the view that holds the element given
        /// </summary>
        private static string OpenConfig(ConsoleWebView.ConsoleWebView page, int tab, string elementId)
        {
            OpenPanel(page, 6);
            // The tab group is found through its block tab label, and the index picks the tab.
            page.Call(page.ControlId("items", "ブロック") + ".OnSelectionChanged " + tab);
            return page.ControlId(elementId);
        }

        /// <summary>
        /// The player talks to a character from its menu on the board tab: the log view, aimed at it, sends what is typed
        /// </summary>
        private static string Talk(ConsoleWebView.ConsoleWebView page, string name, string text)
        {
            page.Call(OpenMenu(page, name) + ".buttonTalk.OnClicked");
            var log = page.ControlId("inputText");
            // The log view has to be aimed at the character before the text is bound and sent.
            page.SetBound(log, "CurrentText", "|" + text);
            page.Call(log + ".imgSend.OnClicked");
            return log;
        }

        /// <summary>
        /// Answers the page task (the nth, from 0) whose script holds the text given: an element read more than once
        /// </summary>
        private static void AnswerTask(ConsoleWebView.ConsoleWebView page, string text, string value, int nth)
        {
            string script = null;
            // Unlike page.AnswerTask, this takes the nth script that both contains text and sets a
            // task result. The task id is the word after setTaskResult(' and is sent back with
            // value as JSON through SetTaskResult. The search gives up after 10 seconds.
            SpinWait.SpinUntil(() =>
            {
                lock (page.Scripts)
                {
                    script = page.Scripts.Where(p => p.Contains(text) && p.Contains("PhoneGapSharp.setTaskResult(")).Skip(nth).FirstOrDefault();
                }
                return script != null;
            }, 10000);
            page.Call("SetTaskResult \"|{\\\"taskId\\\":\\\"" + Regex.Match(script, "setTaskResult\\('(\\w+)'").Groups[1].Value + "\\\",\\\"value\\\":\\\"" + value + "\\\"}\"");
        }

        /// <summary>
        /// A room created from the room tab of the community panel (its owner enters it and its window opens)
        /// </summary>
        private static void CreateRoom(ConsoleWebView.ConsoleWebView page, string name, string password)
        {
            // Tab 1 of the community panel's tab group is the room tab.
            page.Call(page.ControlId("items", "ルーム") + ".OnSelectionChanged 1");
            page.Call(page.ControlId("buttonCreate", "OwnerCharacterName") + ".buttonCreate.OnClicked");
            // The room manager is found through its create button next to its attendee count
            // select.
            var manager = page.ControlId("butonCreate", "selectAttendeeCount");
            page.Call(manager + ".butonCreate.OnClicked");
            // The name box is read twice, so both reads (index 0 and 1) are answered with the same
            // name.
            AnswerTask(page, manager + "textBoxName", "|" + name, 0);
            AnswerTask(page, manager + "textBoxName", "|" + name, 1);
            page.AnswerTask(manager + "textBoxPassword", "|" + password);
            // The attendee count is answered with 4.
            page.AnswerTask(manager + "selectAttendeeCount", "|4");
            // The room window's title shows the name once the owner has entered.
            page.WaitForScript("_divTitle').text('Room - " + name + "')");
        }

        /// <summary>
        /// The room chosen on the room tab, joined with the password typed (the page's password input)
        /// </summary>
        private static void JoinRoom(ConsoleWebView.ConsoleWebView page, string name, string password)
        {
            // The room list shares its view with the create button beside the owner's name, and
            // the room is picked by its Name.
            Select(page, page.ControlId("buttonCreate", "OwnerCharacterName"), "Name", name);
            page.Call(page.ControlId("butonJoin") + ".butonJoin.OnClicked");
            // The password dialog is found through its prompt. Its OK handler reads the text field
            // as a page task, which is answered next.
            var input = page.ControlId("text", "パスワードを入力してください。");
            page.Call(input + ".buttonOK.OnClicked");
            page.AnswerTask(input + "text", "|" + password);
        }

        /// <summary>
        /// Whether a script the program sent holds the text given
        /// </summary>
        private static bool Printed(ConsoleWebView.ConsoleWebView page, string text)
        {
            // Scripts is locked so the list is not read while a script is being added.
            lock (page.Scripts)
            {
                return page.Scripts.Any(p => p.Contains(text));
            }
        }

        /// <summary>
        /// The block chosen in the block list deleted; waits until its message is on its way to the server
        /// </summary>
        private static void Unblock(ConsoleWebView.ConsoleWebView page, string block)
        {
            // Selects the first entry of the block list. These tests add a single block before
            // unblocking.
            page.Call(block + ".listView.OnSelectionChanged 0");
            page.Call(block + ".buttonDelete.OnClicked");
            page.WaitForScript("addSystemLog('ブロックを削除しました。");
            // The wait ends when a BlockMessage whose type is 1 has been sent, the message that
            // this deletion produces.
            page.WaitForScript("QuestNotesCommon.Message.BlockMessage", "BlockMessageType\\\\\\\":1");
        }

        /// <summary>
        /// The player leaves its room from the room window; waits until its message is on its way to the server
        /// </summary>
        private static void LeaveRoom(ConsoleWebView.ConsoleWebView page)
        {
            page.Call(page.ControlId("buttonLeave", "imgSend") + ".buttonLeave.OnClicked");
            // The room window is found through its leave button beside the send icon.
            page.WaitForScript("QuestNotesCommon.Message.LeaveMessage");
        }

        private static int CountItems(string name)
        {
            // Counts the items of the started page's character by ActualName.
            return UserDataManager.Character.CharacterBase.CharacterItem.Count(p => p.ActualName == name);
        }

        [Fact]
        public void AMailWithAnItemReachesTheOtherWhoReadsRepliesProtectsAndDeletesIt()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                OpenPanel(page, 5);
                // Tab 1 of the mail tabs, found through the send label, is the compose tab.
                page.Call(page.ControlId("items", "送信") + ".OnSelectionChanged 1");
                var sender = page.ControlId("buttonSend");
                // The attachment is chosen before sending through the present button's item
                // selector.
                page.Call(sender + ".buttonEditPresent.OnClicked");
                PickItem(page, "ポーション");
                page.Call(sender + ".buttonSend.OnClicked");
                // The send handler reads the recipient and content as page tasks: user id plus
                // slot, then the text.
                page.AnswerTask(sender + "inputTo", "|veteran2@0");
                page.AnswerTask(sender + "textAreaContent", "|薬をどうぞ");
                page.CloseDialog("送信しますか？", "buttonOK");
                page.WaitForScript("_contentText').html('メールを送信しました。");
                // the inbox lists the mails the client has when it opens: open it once the mail has arrived
                other.WaitForScript("addSystemLog('古参アランからメールを受け取りました。'");

                OpenPanel(other, 5);
                var inbox = other.ControlId("buttonPreserve");
                // The inbox must be bound with a mail from Alan before the first entry is opened.
                other.WaitForScript("bind" + inbox, "Mails", Alan);
                other.Call(inbox + ".listView.OnSelectionChanged 0");
                other.WaitForScript("_divContent\\\">薬をどうぞ");
                // Opening the mail shows its content and hands over the attached item.
                other.WaitForScript("_contentText').html('[ポーション]を受け取りました。");
                var reader = other.ControlId("buttonReply");
                other.Call(reader + ".buttonReply.OnClicked");
                var reply = other.ControlId("buttonSend");
                other.Call(reply + ".buttonSend.OnClicked");
                other.AnswerTask(reply + "inputTo", "|veteran1@0");
                other.AnswerTask(reply + "textAreaContent", "|ありがとう");
                other.CloseDialog("送信しますか？", "buttonOK");
                page.WaitForScript("addSystemLog('" + Bell + "からメールを受け取りました。");
                // The reply reaches the started page, where the first mail in User.Mail carries
                // its text.
                Assert.Equal("ありがとう", UserDataManager.User.Mail.First().Content);

                other.Call(reader + ".buttonCancel.OnClicked");
                // The preserve button toggles protection of the selected mail: on at the first
                // press and off at the second, as mail 0's bound IsProtected shows.
                other.Call(inbox + ".buttonPreserve.OnClicked");
                other.WaitForScript("bind" + inbox + ".Mails.0.IsProtected',true");
                other.Call(inbox + ".buttonPreserve.OnClicked");
                other.WaitForScript("bind" + inbox + ".Mails.0.IsProtected',false");
                other.Call(inbox + ".buttonDelete.OnClicked");
                // Deleting the only mail binds an empty list.
                other.WaitForScript("bind" + inbox + ".Mails',PhoneGapSharp.parseOrDefault('[]')");
            }
        }

        [Fact]
        public void AMailWithoutARecipientIsRefused()
        {
            var page = ClientHost.Start();
            LoginAs(page, "novice1");
            OpenPanel(page, 5);
            page.Call(page.ControlId("items", "送信") + ".OnSelectionChanged 1");
            var sender = page.ControlId("buttonSend");
            page.Call(sender + ".buttonSend.OnClicked");
            // An empty recipient, answered with the | alone.
            page.AnswerTask(sender + "inputTo", "|");
            page.AnswerTask(sender + "textAreaContent", "|こんにちは");
            page.CloseDialog("宛先を入力してください", "buttonCancel");
            // The refusal dialog ends the send before its confirmation question is ever shown.
            Assert.False(Printed(page, "送信しますか？"));
        }

        [Fact]
        public void BothOfferItemsAndMoneyAndOnceBothConfirmTheyChangeHands()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                var trade = StartTrade(page, Alan, other, Bell);
                var herbs = CountItems("薬草");
                var shields = CountItems("木の盾");
                // Counts and money are read on the started page's side before any offer.
                var money = UserDataManager.Character.CharacterBase.PlayerCharacter.Money;
                Offer(page, trade[0], "薬草", 100);
                Offer(other, trade[1], "木の盾", 30);
                // The trade button becomes visible on each side once both offers have been sent.
                page.WaitForScript(trade[0] + ".changeVisible('buttonTrade','visible')");
                page.Call(trade[0] + ".buttonTrade.OnClicked");
                page.WaitForScript("相手プレイヤーの決定を待っています。");
                other.WaitForScript(trade[1] + ".changeVisible('buttonTrade','visible')");
                other.Call(trade[1] + ".buttonTrade.OnClicked");

                page.WaitForScript("addSystemLog('トレードが成立しました。");
                page.WaitForScript("addSystemLog('100ルド失った。");
                page.WaitForScript("addSystemLog('30ルド手に入れた。");
                other.WaitForScript("addSystemLog('100ルド手に入れた。");
                // Page gave one herb and 100 and received one shield and 30, so herbs fall by 1,
                // shields rise by 1 and money falls by 100 - 30 = 70.
                Assert.Equal(new[] { herbs - 1, shields + 1, money - 70 },
                    new[] { CountItems("薬草"), CountItems("木の盾"), UserDataManager.Character.CharacterBase.PlayerCharacter.Money });
            }
        }

        [Fact]
        public void ACancelledTradeEndsOnBothSidesAndNothingChangesHands()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                var trade = StartTrade(page, Alan, other, Bell);
                var potions = CountItems("ポーション");
                page.Call(trade[0] + ".buttonAdd.OnClicked");
                PickItem(page, "ポーション");
                // Waits until the offered potion is bound in this side's offer list, so the cancel
                // comes after the offer.
                page.WaitForScript("bindc", ".CharacterItemsOwn',", "ポーション");
                other.Call(trade[1] + ".buttonCancel.OnClicked");

                page.WaitForScript("addSystemLog('キャンセルされました。");
                // Each side unbinds its own trade window when the trade ends.
                page.WaitForScript("PhoneGapSharp.Binder.unbind('bind" + trade[0] + "')");
                other.WaitForScript("PhoneGapSharp.Binder.unbind('bind" + trade[1] + "')");
                Assert.Equal(potions, CountItems("ポーション"));
            }
        }

        [Fact]
        public void ACharacterUnderLevel5CanOnlyReceiveInATrade()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "novice1");
                var trade = StartTrade(page, Alan, other, "新米ニナ");
                // The novice tries to offer 10 in money.
                other.SetBound(trade[1], "MoneyOwn", "10");
                other.Call(trade[1] + ".buttonOrder.OnClicked");

                // The level check refuses the offer in a dialog, so no TradeMessage is sent from
                // that side.
                other.CloseDialog("レベル5未満の場合は、受け取ることしかできません。", "buttonCancel");
                Assert.False(Printed(other, "TradeMessage"));
                // The started page's cancel ends the trade, and the novice sees the cancellation.
                page.Call(trade[0] + ".buttonCancel.OnClicked");
                other.WaitForScript("addSystemLog('キャンセルされました。");
            }
        }

        [Fact]
        public void OneSidesConfirmationAloneChangesNothing()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                var trade = StartTrade(page, Alan, other, Bell);
                var potions = CountItems("ポーション");
                var money = UserDataManager.Character.CharacterBase.PlayerCharacter.Money;
                Offer(page, trade[0], "ポーション", 50);
                // The other side sends an offer with nothing added, and the started page then
                // confirms alone.
                other.Call(trade[1] + ".buttonOrder.OnClicked");
                page.WaitForScript(trade[0] + ".changeVisible('buttonTrade','visible')");
                page.Call(trade[0] + ".buttonTrade.OnClicked");
                page.WaitForScript("相手プレイヤーの決定を待っています。");
                page.Call(trade[0] + ".buttonCancel.OnClicked");

                other.WaitForScript("addSystemLog('キャンセルされました。");
                // After the cancel, the started page's potion count and money are as they were
                // before the offer.
                Assert.Equal(new[] { potions, money }, new[] { CountItems("ポーション"), UserDataManager.Character.CharacterBase.PlayerCharacter.Money });
                Assert.False(Printed(other, "トレードが成立しました。") || Printed(other, "ルド手に入れた。"));
            }
        }

        [Fact]
        public void APartyIsJoinedByTheOtherPlayerAndNpcsTheOtherIsKickedAndItsOwnerLeaves()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                // Tab 2 of the community tab group is the party tab.
                var tabs = page.ControlId("items", "パーティー");
                page.Call(tabs + ".OnSelectionChanged 2");
                var manager = page.ControlId("butonCreate");
                page.Call(manager + ".butonCreate.OnClicked");
                // The party name is answered to the text box read when the party is created.
                page.AnswerTask(manager + "textBox", "|アランの一行");
                page.WaitForScript("addSystemLog('パーティーを作成しました。");
                page.Call(tabs + ".OnSelectionChanged 0");
                // The invitation goes from the board tab's menu on Bell, and the accepted request
                // binds both members on the other side.
                page.Call(OpenMenu(page, Bell) + ".buttonParty.OnClicked");
                other.CloseDialog(Alan + "からパーティー「アランの一行」への参加申請されました。", "buttonOK");
                other.WaitForScript("bindc", ".Items',", Alan, Bell);

                // パーティーの編成(クエストを受ける時に開く): 自分の別のキャラクターをNPCとして加えて外し、サポーターを探して加える
                var window = new WindowView<CreatePartyWindowView>();
                window.Show();
                var party = window.WindowContent.Id;
                // RequestFriendInvite opens a character finder, where the player's own second
                // character is chosen and added.
                page.Call(party + ".RequestFriendInvite");
                var find = page.ControlId("buttonAdd", "buttonClose");
                Select(page, find, "Name", "アランの弟子");
                page.Call(find + ".buttonAdd.OnClicked");
                var items = page.WaitForScript("bind" + party + ".CreatePartyViewItems", "アランの弟子");
                Assert.Contains(UserDataManager.Character.Party.Character, p => p.Name == "アランの弟子" && p.IsPartyMember);
                // The kick index comes from the Name values in the bound party items.
                page.Call(party + ".Kick " + Texts(items, "Name").IndexOf("アランの弟子"));
                // The kicked slot is shown again as the guest placeholder next to Bell.
                page.WaitForScript("bind" + party + ".CreatePartyViewItems", Bell, "[なし(ゲスト)]");
                // RequestQuickInvite with slot 2 adds the novice as a supporter.
                page.Call(party + ".RequestQuickInvite 2");
                page.WaitForScript("bind" + party + ".CreatePartyViewItems", Bell, "新米ニナ");

                page.Call(tabs + ".OnSelectionChanged 2");
                // The party tab's member list is the holder here, so the menu offers the kick.
                page.Call(OpenMenu(page, Bell, "containerpartyManagerView") + ".buttonPartyKick.OnClicked");
                page.CloseDialog(Bell + "をパーティーからキックしますか？", "buttonOK");
                other.WaitForScript("addSystemLog('パーティーからキックされました。");
                page.Call(manager + ".butonLeave.OnClicked");
                page.WaitForScript("addSystemLog('パーティーから離脱しました。");
                // After its owner leaves, the character has no party.
                Assert.Null(UserDataManager.Character.Party);
            }
        }

        [Fact]
        public void FriendsSeeEachOthersLoginStateUntilOneRemovesTheOther()
        {
            // Both players are second clients here, so LoginAs resets no storage or tutorial flag
            // for either of them.
            using (var one = new ClientHost.SecondClient())
            {
                LoginAs(one, "veteran1");
                string friends;
                using (var other = new ClientHost.SecondClient())
                {
                    LoginAs(other, "veteran2");
                    other.Call(other.ControlId("items", "フレンド") + ".OnSelectionChanged 3");
                    var otherFriends = other.ControlId("buttonAccept");
                    one.Call(OpenMenu(one, Bell) + ".buttonFriend.OnClicked");
                    // The request shows on the other side as a pending friend before it is
                    // accepted.
                    other.WaitForScript("bind" + otherFriends, Alan, "(保留)");
                    other.CloseDialog(Alan + "からフレンド申請されました。", "buttonOK");
                    one.WaitForScript("addSystemLog('" + Bell + "とフレンドになりました。");
                    one.Call(one.ControlId("items", "フレンド") + ".OnSelectionChanged 3");
                    friends = one.ControlId("buttonAccept");
                    // Each side's friend list binds the other as online.
                    one.WaitForScript("bind" + friends, Bell, "FriendStateMessage\\\":\\\"(オンライン)");
                    other.WaitForScript("bind" + otherFriends + ".Items.0.PlayerCharacterTarget.FriendStateMessage','(オンライン)'");
                    // talk to friends only: a friend is still talked to by name from the board's log
                    one.SetBound(OpenConfig(one, 1, "selectEnableDirectChat"), "IsEnabledDirectChatFromAnyone", "false");
                    OpenPanel(one, 0);
                    var log = one.ControlId("imgSend");
                    // The board log's Target is set to the friend's name, and the text is sent
                    // from panel 0.
                    one.SetBound(log, "Target", "|" + Bell);
                    one.SetBound(log, "CurrentText", "|フレンドへの話");
                    one.Call(log + ".imgSend.OnClicked");
                    other.WaitForScript("(From&nbsp;" + Alan + "&nbsp;:&nbsp;フレンドへの話)");
                }
                // Once the inner using has disposed the second player, the friend's state changes
                // from online to a last-seen time, 0 minutes here.
                one.WaitForScript("bind" + friends + ".Items.0.PlayerCharacterTarget.FriendStateMessage','(0分前)'");

                one.Call(friends + ".listView.OnSelectionChanged 0");
                one.Call(friends + ".buttonDelete.OnClicked");
                one.CloseDialog(Bell + "とのフレンドを解除しますか？", "buttonOK");
                one.WaitForScript("addSystemLog('フレンドを解除しました。");
                // Removing the only friend binds an empty list.
                one.WaitForScript("bind" + friends + ".Items',PhoneGapSharp.parseOrDefault('[]')");
            }
        }

        [Fact]
        public void ABlockedCharactersPrivateMessagesStopUntilItIsUnblocked()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                foreach (var client in new[] { page, other })
                {
                    // Direct chat from anyone is enabled on both sides, so the block is the only
                    // thing that can stop the messages.
                    client.SetBound(OpenConfig(client, 1, "selectEnableDirectChat"), "IsEnabledDirectChatFromAnyone", "true");
                }
                var block = OpenConfig(page, 2, "selectBlockType");
                page.Call(block + ".butonAdd.OnClicked");
                // The block is added for the other's character slot, veteran2@0, with the
                // character block type.
                page.AnswerTask(block + "textBoxName", "|veteran2@0");
                page.AnswerTask(block + "selectBlockType", "|character");
                page.WaitForScript("addSystemLog('[キャラクター]veteran2@0をブロックに追加しました。");
                OpenPanel(other, 4);
                var log = Talk(other, Alan, "ブロック中の話");
                // The sender still sees its own To line while the message is blocked.
                other.WaitForScript("(To&nbsp;" + Alan + "&nbsp;:&nbsp;ブロック中の話)");

                Unblock(page, block);
                other.SetBound(log, "CurrentText", "|解除後の話");
                other.Call(log + ".imgSend.OnClicked");
                // After the unblock, a new message from the same log view gets through.
                page.WaitForScript("(From&nbsp;" + Bell + "&nbsp;:&nbsp;解除後の話)");
                // The text sent during the block never appears in any script on the started page.
                Assert.False(Printed(page, "ブロック中の話"));
            }
        }

        [Fact]
        public void ARoomWithAPasswordIsFoundJoinedWithItTalkedInAndLeft()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                CreateRoom(page, "秘密の部屋", "aikotoba");
                other.Call(other.ControlId("items", "ルーム") + ".OnSelectionChanged 1");
                // The other side's room list shows the room with a password.
                other.WaitForScript("bindc", "秘密の部屋", "\\\"HasPassword\\\":true");
                // A wrong password is refused, and the right one enters the room.
                JoinRoom(other, "秘密の部屋", "machigai");
                other.WaitForScript("addSystemLog('ルームに入れませんでした。");
                JoinRoom(other, "秘密の部屋", "aikotoba");
                other.WaitForScript("_divTitle').text('Room - 秘密の部屋')");
                page.WaitForScript(".addSystemMessage('" + Bell + "が参加しました。')");

                var otherRoom = other.ControlId("buttonLeave", "imgSend");
                other.SetBound(otherRoom, "Text", "|こんばんは");
                other.Call(otherRoom + ".imgSend.OnClicked");
                page.WaitForScript(".addMessage('こんばんは','" + Bell + "'");
                other.Call(otherRoom + ".buttonLeave.OnClicked");
                page.WaitForScript(".addSystemMessage('" + Bell + "が離脱しました。')");
                // After Bell has left, the owner is the only character in the room.
                Assert.Single(UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Characters);
                LeaveRoom(page);
            }
        }

        [Fact]
        public void ARoomsPasswordStaysWithTheServerWhichChecksIt()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                CreateRoom(other, "鍵の部屋", "himitsu");
                page.Call(page.ControlId("items", "ルーム") + ".OnSelectionChanged 1");
                page.WaitForScript("bindc", "鍵の部屋", "\\\"HasPassword\\\":true");
                // The password set by the other side appears in none of this page's scripts.
                Assert.False(Printed(page, "himitsu"));
                JoinRoom(page, "鍵の部屋", "himitsu");

                page.WaitForScript("_divTitle').text('Room - 鍵の部屋')");
                var room = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
                // The joined room on the client says a password exists but holds none.
                Assert.Equal(new object[] { true, null }, new object[] { room.HasPassword, room.Password });
                LeaveRoom(page);
            }
        }

        [Fact]
        public void ABlockedCharactersInvitationsAreIgnoredWhileItsMailArrives()
        {
            var page = ClientHost.Start();
            LoginAs(page, "veteran1");
            using (var other = new ClientHost.SecondClient())
            {
                LoginAs(other, "veteran2");
                var block = OpenConfig(page, 2, "selectBlockType");
                page.Call(block + ".butonAdd.OnClicked");
                page.AnswerTask(block + "textBoxName", "|veteran2@0");
                page.AnswerTask(block + "selectBlockType", "|character");
                page.WaitForScript("をブロックに追加しました。");
                // The trade request is sent, and the blocked side never shows the request.
                other.Call(OpenMenu(other, Alan) + ".buttonTrade.OnClicked");
                other.WaitForScript("addSystemLog('トレードを要請しました。");
                OpenPanel(other, 5);
                other.Call(other.ControlId("items", "送信") + ".OnSelectionChanged 1");
                var sender = other.ControlId("buttonSend");
                other.Call(sender + ".buttonSend.OnClicked");
                other.AnswerTask(sender + "inputTo", "|veteran1@0");
                other.AnswerTask(sender + "textAreaContent", "|トレードしませんか");
                other.CloseDialog("送信しますか？", "buttonOK");

                // Mail from the blocked character still arrives.
                page.WaitForScript("addSystemLog('" + Bell + "からメールを受け取りました。");
                Assert.False(Printed(page, "トレードを申請されました"));
                // The test ends with the block removed, after waiting for its message to be sent.
                Unblock(page, block);
            }
        }
    }
}

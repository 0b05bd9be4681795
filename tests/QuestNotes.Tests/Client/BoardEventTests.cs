/*
 * Runs the client page end to end on the board through ClientHost. Each test starts a page, enters
 * a new player under a fresh name, presses controls through page.Call using ids from ControlId,
 * and then waits for the scripts the page emits. The tests cover a skill plotted in tactics with
 * too little SP, a potion used on oneself, the square's bell and fountain controls, an item picked
 * through the message selector, and a bell event seen by a second client. Some dialog and window
 * ids are not known in advance, so they are cut out of emitted scripts with a regex.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class BoardEventTests
    {
        [Fact]
        public void ASkillChosenInTheSkillPanelIsPlottedOnATargetAndWantingSpAsksFirst()
        {
            var page = ClientHost.Start();
            // LearnClassSkill takes the page by ref because it replaces it with the page of a
            // program started anew. Every later call here must go through that new page.
            CharacterPanelTests.OpenCharacterPanel(page, "G" + Guid.NewGuid().ToString("N").Remove(6));
            CharacterPanelTests.LearnClassSkill(ref page);
            string actions;
            // WalkToGoblin returns the goblin tag's id and gives the tactics action view's id
            // through actions.
            var goblin = TacticsTests.WalkToGoblin(page, out actions);
            // This OK is pressed only after the action has been sent, and the round's logs are
            // awaited only after that press.
            var reactions = page.ControlId("buttonDetail");

            // Menu item 3 opens the skill list. Selecting row 0 is only meaningful once the list's
            // bind shows the learned skill.
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 3");
            var list = page.ControlId("listView", "LevelUpAt");
            page.WaitForScript("bind" + list, "\\\"ActualName\\\":\\\"強打\\\"");
            page.Call(list + ".listView.OnSelectionChanged 0");
            page.Call(page.ControlId("buttonUse", "checkboxSkillAction") + ".buttonUse.OnClicked");
            page.Call(goblin + ".container.OnDoubleClicked");
            page.WaitForScript("bind" + actions, "ActionViewItems", "強打");
            // ゴブリンとの戦いで消耗したように、SPが強打に必要な2しか残っていない
            TaskContext.RunOnContext(() => UserDataManager.Character.DamageSP = UserDataManager.Character.CurrentSP + UserDataManager.Character.DamageSP - 2);
            var sent = EventTests.WaitAfter(page, 0, "RoundActionMessage");
            page.Call(actions + ".buttonOK.OnClicked");
            page.CloseDialog("SPが足りません。SPがなくなると「気絶」状態になりますがよろしいですか？", "buttonCancel");
            Thread.Sleep(1000);
            Assert.Same(sent, EventTests.WaitAfter(page, 0, "RoundActionMessage"));

            // Later waits start at this index, so they only see scripts emitted after the second
            // press.
            var from = page.Scripts.Count;
            page.Call(actions + ".buttonOK.OnClicked");
            // The regex takes the dialog's id prefix from "#c12_contentText", which gives "c12_",
            // so the code can press that dialog's OK.
            var dialog = Regex.Match(EventTests.WaitAfter(page, from, "_contentText').html('SPが足りません。"), "#(c\\d+_)contentText").Groups[1].Value;
            page.Call(dialog + ".buttonOK.OnClicked");
            // The long run of backslashes matches a message serialized inside another serialized
            // string, so its quotes come out escaped several times.
            EventTests.WaitAfter(page, from, "RoundActionMessage", "ActionType\\\\\\\\\\\\\\\":4");
            page.Call(reactions + ".buttonOK.OnClicked");
            page.WaitForScript("addSystemLog('", "&nbsp;:&nbsp;強打！'");
            page.WaitForScript("addSystemLog('", "ゴブリンに3のダメージ");
            // With SP used up by the skill, the character ends in the fainted state the warning
            // described.
            page.WaitForScript("addSystemLog('", "は[", "気絶]になった");
        }

        [Fact]
        public void APotionPlottedOnOneselfInTacticsRecoversWhenTheRoundResolves()
        {
            var page = ClientHost.Start();
            var name = "P" + Guid.NewGuid().ToString("N").Remove(6);
            page.EnterBoardAsNewPlayer(name);
            string actions;
            TacticsTests.WalkToGoblin(page, out actions);
            var reactions = page.ControlId("buttonDetail");
            var own = page.ControlId("divName", name + "<");
            // Setting the damage to 8 leaves room for the potion's 5-point recovery to show in the
            // HP values.
            TaskContext.RunOnContext(() => UserDataManager.Character.DamageHP = 8);

            page.Call(page.ControlId("menu") + ".OnSelectionChanged 2");
            var list = page.ControlId("listView", "foreach:root.$bind");
            page.WaitForScript("bind" + list, "\\\"ActualName\\\":\\\"ポーション\\\"");
            page.Call(list + ".listView.OnSelectionChanged 0");
            page.Call(page.ControlId("buttonUse", "checkboxConsumable") + ".buttonUse.OnClicked");
            page.Call(own + ".container.OnDoubleClicked");
            page.WaitForScript("bind" + actions, "ActionViewItems", "ポーション");
            // Waits from here see only the action list's rebind that follows the OK. The short
            // sleep then lets that bind settle before the round is resolved.
            var from = page.Scripts.Count;
            page.Call(actions + ".buttonOK.OnClicked");
            EventTests.WaitAfter(page, from, "Binder.bind", "ActionViewItems", "CharacterName");
            Thread.Sleep(300);
            page.Call(reactions + ".buttonOK.OnClicked");
            var recovered = page.WaitForScript("addSystemLog('", name + "は5回復した");
            // the tag's HP, before the recovery is logged, goes 5 up
            lock (page.Scripts)
            {
                // From the scripts before the recovery log, this collects every CurrentHP value
                // set on a tag. Distinct keeps the order in which values first appear. For
                // example, 30, 22, 22, 27 becomes 30, 22, 27, and 22 + 5 = 27 passes. The list is
                // read under its lock, as WaitForLoginCount does, so the index and the items come
                // from one state.
                var hps = page.Scripts.Take(page.Scripts.IndexOf(recovered)).Where(p => p.Contains(".CurrentHP',"))
                    .Select(p => int.Parse(Regex.Match(p, "CurrentHP',(\\d+)").Groups[1].Value)).Distinct().ToList();
                Assert.Equal(hps[hps.Count - 2] + 5, hps.Last());
            }
        }

        [Fact]
        public void TheSquaresButtonAndImageControlsShowAndAnswerAPressWithTheirEvents()
        {
            var page = ClientHost.Start();
            page.EnterBoardAsNewPlayer("C" + Guid.NewGuid().ToString("N").Remove(6));
            // These waits make sure the bell button's text, the fountain image and the player's
            // move to (6,2) are on the page before anything is pressed.
            page.WaitForScript("lean-belldivText\\\">鐘を鳴らす</span>");
            page.WaitForScript("lean-fountainimage\\\" src=\\\"Image/Board/fountain.png\\\"");
            page.WaitForScript(".moveTo(", "{\\\"X\\\":6,\\\"Y\\\":2}");
            page.Call("lean-bell.button.OnClicked");
            // Next checks the event's text and reads on, so the fountain is only pressed once the
            // bell's event is over.
            EventTests.Next(page, "カーン、カーン……広場に鐘の音が響いた。");
            page.Call("lean-fountain.image.OnClicked");
            EventTests.Next(page, "噴水の水が陽の光にきらめいている。");
        }

        [Fact]
        public void TheFountainAsksForAnItemChosenThroughTheMessageSelector()
        {
            var page = ClientHost.Start();
            var name = "S" + Guid.NewGuid().ToString("N").Remove(6);
            page.EnterBoardAsNewPlayer(name);
            page.WaitForScript(".moveTo(", "{\\\"X\\\":6,\\\"Y\\\":2}");
            page.Call("lean-fountain.image.OnClicked");
            EventTests.Next(page, "噴水の水が陽の光にきらめいている。");
            EventTests.Next(page, "噴水に投げ入れる品を選んでください。");
            // The selector is the message selector's control. Its edit button opens the item list,
            // and buttonGet takes the selected row.
            var selector = page.ControlId("divItemName");
            page.Call(selector + ".buttonEdit.OnClicked");
            var list = page.ControlId("listView", "foreach:root.$bind");
            page.WaitForScript("bind" + list, "\\\"ActualName\\\":\\\"ポーション\\\"");
            page.Call(list + ".listView.OnSelectionChanged 0");
            page.Call(page.ControlId("buttonGet") + ".buttonGet.OnClicked");
            page.WaitForScript("#" + selector + "divItemName').text('ポーション')");
            page.Call(selector + ".buttonOK.OnClicked");
            page.WaitForScript("addSystemLog('" + name + "が[ポーション]を入力しました'");
        }

        [Fact]
        public void TheBellRungByOnePlayerIsHeardByTheOtherOnTheBoard()
        {
            var page = ClientHost.Start();
            var one = "B" + Guid.NewGuid().ToString("N").Remove(6);
            page.EnterBoardAsNewPlayer(one);
            // The second client is disposed at the end of this block, which logs it off the board.
            using (var other = new ClientHost.SecondClient())
            {
                other.EnterBoardAsNewPlayer("H" + Guid.NewGuid().ToString("N").Remove(6));
                // Both pages must count two players before the bell is rung, so the other client
                // is already on the board when the event goes out.
                page.WaitForScript(".LoginCount',2)");
                other.WaitForScript(".LoginCount',2)");
                page.Call("lean-bell.button.OnClicked");
                // the event of the whole board (EventInvokeMessage, relayed) shows on the other's page too
                var window = Regex.Match(other.WaitForScript("divTitle').text('[Board]Message')"), "#(c\\d+_)divTitle").Groups[1].Value;
                other.WaitForScript(".showText('カーン、カーン……広場に鐘の音が響いた。");
                // Only scripts emitted after this point count, so the window's collapse must come
                // from the ringer reading on.
                var from = other.Scripts.Count;
                // and follows the ringer's reading (EventGoNextMessage): its window closes
                EventTests.Next(page, "カーン、カーン……広場に鐘の音が響いた。");
                EventTests.WaitAfter(other, from, window + ".changeVisible('','collapse')");
            }
        }
    }
}

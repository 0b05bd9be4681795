/*
 * Tests the footer's character panel on a new player with a fresh name: the status, element and
 * characteristic bindings, class level-up, equipping and removing an item, the licence shown on
 * the character's card, and level sync. OpenCharacterPanel and LearnClassSkill are internal so
 * BoardEventTests can reuse them. LearnClassSkill expects the panel to be open already. It earns
 * its class level through QuestTests and BoardTests.Return, then logs in again through ShopSteps,
 * which changes the caller's page.
 */
using System;
using System.Text.RegularExpressions;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class CharacterPanelTests
    {
        /// <summary>
        /// A new player on the board opens the footer's character panel (1); returns the tab control's id
        /// </summary>
        internal static string OpenCharacterPanel(ConsoleWebView.ConsoleWebView page, string name)
        {
            page.EnterBoardAsNewPlayer(name);
            // Menu item 1 opens the panel. The tab control is the "items" control whose markup
            // contains the phrases label.
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 1");
            return page.ControlId("items", "セリフ");
        }

        [Fact]
        public void TheStatusElementsCharacteristicsAndPhrasesShowFromTheCharacter()
        {
            var page = ClientHost.Start();
            var name = "Status" + Guid.NewGuid().ToString("N").Remove(6);
            var tabs = OpenCharacterPanel(page, name);

            // A new character is bound with 20 CP and 30 current HP. Each wait needs all of its
            // fragments in one bind script.
            page.WaitForScript("Binder.bind(", "\\\"Name\\\":\\\"" + name + "\\\"", "\\\"CP\\\":20", "\\\"CurrentHP\\\":30");
            page.WaitForScript("Binder.bind(", "\\\"Strength\\\":10");
            page.WaitForScript("Binder.bind(", "\\\"RevisionData\\\":{", "\\\"Fire\\\":0", "\\\"DarkDef\\\":0");
            // Tab 2 shows the message and personality, and tab 3 shows the phrases.
            page.Call(tabs + ".OnSelectionChanged 2");
            page.WaitForScript("メッセージ:", "CharacterBase.Message");
            page.WaitForScript("Binder.bind(", "\\\"Personality\\\":");
            page.Call(tabs + ".OnSelectionChanged 3");
            page.WaitForScript("_divLabel\\\">一人称:");
            Assert.Empty(page.Errors);
        }

        /// <summary>
        /// The class view's level-up, once the character has earned a class level (the herb quest cleared and completed
        /// gives it, kept by the server for the program started anew, whose page is given back), teaches the class's
        /// skill; returns the class view's id
        /// </summary>
        internal static string LearnClassSkill(ref ConsoleWebView.ConsoleWebView page)
        {
            var classView = page.ControlId("buttonUp", "LV");
            // With no class level earned yet, the level-up button is hidden.
            page.WaitForScript("id=\\\"" + classView + "buttonUp\\\" style=\\\"display:none;\\\"");
            // 薬草集めのクラス経験値(1点でLV2に届く): クリアして完了し、ホームに戻ってから起動し直す
            UserDataManager.ConfigData.IsEnableTutorial = false;
            // The regex takes the board view's id prefix from the initBoard script, which the herb
            // quest needs for its tip clicks.
            var board = Regex.Match(page.WaitForScript(".initBoard("), "return (c\\d+_)\\.initBoard").Groups[1].Value;
            QuestTests.AcceptHerbQuest(page);
            var completion = QuestTests.FinishHerbQuest(page, board, 0);
            page.Call(completion + ".buttonOK.OnClicked");
            QuestTests.Answer(page, completion + "checkbox').prop('checked')", "false");
            // Only an initBoard emitted after this count shows that the return home has happened.
            var count = page.Scripts.Count;
            BoardTests.Return(page, "buttonReturnHome");
            QuestTests.WaitAfter(page, count, ".initBoard(");
            // The page of the program started anew replaces the old one. Ids taken from the old
            // page are stale, which is why classView is looked up again.
            page = ShopSteps.LoginAgain(UserDataManager.Character.CharacterBase.Name);
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 1");
            classView = page.ControlId("buttonUp", "LV");
            // After the restart, the level-up button is shown without a style, because the server
            // kept the earned level.
            page.WaitForScript("id=\\\"" + classView + "buttonUp\\\">");
            page.Call(classView + ".buttonUp.OnClicked");
            page.WaitForScript("\\\"ActualName\\\":\\\"強打\\\"");
            page.Call(page.ControlId("listView") + ".listView.OnSelectionChanged 0");
            // The skill is chosen from the list and taken with the button labelled for learning.
            // The log confirms it was learned.
            page.Call(page.ControlId("buttonGet", "習得") + ".buttonGet.OnClicked");
            page.WaitForScript(".addSystemLog('[強打]を覚えました。'");
            return classView;
        }

        [Fact]
        public void AClassLevelUpIsOfferedOnlyForAnEarnedLevelAndTeachesAClassSkill()
        {
            var page = ClientHost.Start();
            OpenCharacterPanel(page, "Class" + Guid.NewGuid().ToString("N").Remove(6));

            var classView = LearnClassSkill(ref page);

            // The class message names the Warrior class skill. Afterwards the button is hidden
            // again and the class is at level 2.
            page.WaitForScript("Message.ClassMessage", "\\\\\\\"SkillId\\\\\\\":\\\\\\\"class-skill:Warrior\\\\\\\"");
            page.WaitForScript(classView + ".changeVisible('buttonUp','collapse')");
            Assert.Equal(2, UserDataManager.Character.CharacterBase.CharacterClass[0].Level);
        }

        [Fact]
        public void AnItemIsEquippedInASlotItsTypeAllowsAndTakenOff()
        {
            var page = ClientHost.Start();
            var name = "Equip" + Guid.NewGuid().ToString("N").Remove(6);
            var tabs = OpenCharacterPanel(page, name);
            page.Call(tabs + ".OnSelectionChanged 1");
            // The right-hand slot's edit button is found by its label on the equipment tab.
            var rightHand = page.ControlId("buttonEdit", "右手:");

            page.Call(rightHand + ".buttonEdit.OnClicked");
            page.WaitForScript("\\\"ActualName\\\":\\\"ショートソード\\\"");
            // Row 1, not row 0, is selected once the sword is listed.
            page.Call(page.ControlId("listView") + ".listView.OnSelectionChanged 1");
            page.Call(page.ControlId("buttonGet") + ".buttonGet.OnClicked");
            page.WaitForScript(".addSystemLog('" + name + "が[右手]に[ショートソード]を装備しました。'");
            Assert.NotNull(UserDataManager.Character.Equip.GetEquipItem(QuestNotesCommon.Message.EquipPositions.Right));

            page.Call(rightHand + ".buttonEdit.OnClicked");
            // The option button labelled for removal takes the item off, and the slot is then
            // empty.
            page.Call(page.ControlId("buttonOption", "はずす") + ".buttonOption.OnClicked");
            page.WaitForScript(".addSystemLog('" + name + "が[右手]の装備を解除しました。'");
            Assert.Null(UserDataManager.Character.Equip.GetEquipItem(QuestNotesCommon.Message.EquipPositions.Right));
        }

        [Fact]
        public void TheLicenceIsChangedAndShowsOnTheCharactersCard()
        {
            var page = ClientHost.Start();
            var name = "Licence" + Guid.NewGuid().ToString("N").Remove(6);
            var tabs = OpenCharacterPanel(page, name);
            page.Call(tabs + ".OnSelectionChanged 2");
            page.Call(page.ControlId("buttonLicense") + ".buttonLicense.OnClicked");
            var licence = page.ControlId("selectBroadcast");
            // A new character starts with broadcasting disabled. SetBound changes the bound fields
            // before OK sends them.
            page.WaitForScript("Binder.bind(", "\\\"BroadcastEnabled\\\":false");
            page.SetBound(licence, "BroadcastEnabled", "true");
            page.SetBound(licence, "Message", "|配信歓迎");
            page.Call(licence + ".buttonOK.OnClicked");
            page.WaitForScript(".addSystemLog('ライセンスを更新しました。'");
            page.WaitForScript("Message.CharacterDataMessage", "Broadcast");

            // 自分のタグのメニューから詳細カード
            var tag = Regex.Match(page.WaitForScript("Binder.bind(", "\\\"Name\\\":\\\"" + name, "ActualFaceImage", "CurrentSP"), "'(c\\d+_)'").Groups[1].Value;
            // Double-clicking the player's own tag and then pressing its detail button opens the
            // card, which must show broadcasting allowed and reprinting hidden.
            page.Call(tag + ".container.OnDoubleClicked");
            page.Call(page.ControlId("buttonDetail", "divDetail") + ".buttonDetail.OnClicked");
            page.WaitForScript("_imageBroadcast\\\" alt=\\\"放送可\\\" />", "_imageReprint\\\" alt=\\\"転載可\\\" style=\\\"display:none;");
        }

        [Fact]
        public void LevelSyncIsNotOfferedBelowTheFirstCheckPoint()
        {
            var page = ClientHost.Start();
            OpenCharacterPanel(page, "Sync" + Guid.NewGuid().ToString("N").Remove(6));

            // A new character has no check point, so level sync is refused and its level stays at
            // 0.
            page.Call(page.ControlId("buttonLevelSync") + ".buttonLevelSync.OnClicked");

            page.WaitForScript(".addSystemLog('レベルシンクできるチェックポイントがありません。'");
            Assert.Equal(0, UserDataManager.Character.ActualLevel);
        }
    }
}

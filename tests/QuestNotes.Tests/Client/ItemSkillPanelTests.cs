/*
 * Drives the client through the console web view to test the item and skill panels. The first test
 * selects the potion in the item list, sets damage on the task context, opens the potion's detail
 * and uses it, then checks the logs, the damage left, the item's removal and how the skill panel
 * binds 知覚. The second test learns a class skill with the CharacterPanelTests helpers, opens its
 * detail and levels it up through the selection window. Controls are found with ControlId, and
 * most calls come after a WaitForScript for the binding they act on, so the client has rendered
 * that control first.
 */
using System;
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    public class ItemSkillPanelTests
    {
        [Fact]
        public void APotionUsedOutsideTacticsRecoversAndItsDetailShowsItsEffect()
        {
            var page = ClientHost.Start();
            var name = "Item" + Guid.NewGuid().ToString("N").Remove(6);
            // 知覚 (the eighth basic skill) raised at the creation
            page.EnterBoardAsNewPlayer(name, 7);
            page.WaitForScript("_spanScenarioName').text('リーン')");
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 2");
            var list = page.ControlId("listView", "foreach:root.$bind");
            page.WaitForScript("bind" + list, "\\\"ActualName\\\":\\\"ポーション\\\"");
            page.Call(list + ".listView.OnSelectionChanged 0");
            // ゴブリンとの戦いの後のように傷を負っている
            TaskContext.RunOnContext(() => UserDataManager.Character.DamageHP = 8);

            page.Call(page.ControlId("buttonDetail", "checkboxConsumable") + ".buttonDetail.OnClicked");
            // The effect text is awaited before the use button is pressed, so the detail window is
            // known to be open first.
            page.WaitForScript(".setEffectText('[使用]5回復");
            page.Call(page.ControlId("buttonUse", "checkboxConsumable") + ".buttonUse.OnClicked");

            page.WaitForScript(".addSystemLog('" + name + "は、ポーションを使った。'");
            page.WaitForScript(".addSystemLog(", name + "は5回復した");
            // The 8 damage set above, less the 5 recovered in the log, leaves 3.
            Assert.Equal(3, UserDataManager.Character.DamageHP);
            // After one use, no item with the id potion remains in the character's items.
            Assert.DoesNotContain(UserDataManager.Character.CharacterBase.CharacterItem, p => p.Item.Id == "potion");

            // the skill panel binds 知覚 as the server holds it: a basic skill the player can't level up
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 3");
            // [^}]* keeps the match inside the JSON object that holds 知覚, so the CanLevelUp false
            // must be that skill's. The quotes are escaped because the script carries the JSON as
            // an escaped string.
            Assert.Matches("知覚[^}]*CanLevelUp\\\\\":false", page.WaitForScript("\\\"ActualName\\\":\\\"知覚\\\""));
        }

        [Fact]
        public void AClassSkillsDetailShowsAndItLevelsUpWithTheChosenEffectForItsSkillPoints()
        {
            var page = ClientHost.Start();
            CharacterPanelTests.OpenCharacterPanel(page, "Skill" + Guid.NewGuid().ToString("N").Remove(6));
            // The page is passed by ref, so the rest of the test uses whatever page the helper
            // leaves in the variable.
            CharacterPanelTests.LearnClassSkill(ref page);
            page.Call(page.ControlId("menu") + ".OnSelectionChanged 3");
            var list = page.ControlId("thumbnailCover");
            page.WaitForScript("bind" + list, "\\\"ActualName\\\":\\\"強打\\\"");
            // Level-up is only tried once the list binds a skill that can level up.
            page.WaitForScript("\\\"CanLevelUp\\\":true");
            page.Call(list + ".listView.OnSelectionChanged 0");
            page.Call(page.ControlId("buttonDetail", "checkboxSkillAction") + ".buttonDetail.OnClicked");
            page.WaitForScript("_spanName').text('強打')");

            page.Call(list + ".LevelUpAt 0");
            var window = page.ControlId("levelUpSelect");
            page.WaitForScript("bind" + window, "SkillLevelUpDatas", "\\\"Header\\\":");
            page.Call(window + ".buttonOK.OnClicked");
            // The OK button makes the client read the select's selectedIndex; answering 0 picks
            // the first listed effect, so exactly one effect is expected below.
            page.AnswerTask("levelUpSelect').prop('selectedIndex')", "0");

            page.WaitForScript(".addSystemLog('[強打]のスキルLVが2になりました。'");
            var skill = UserDataManager.Character.CharacterBase.CharacterSkill.Single(p => p.SkillId == "class-skill:Warrior");
            Assert.Single(skill.EffectListOwn);
            // the level 2 that the herb quest's experience gives leaves 28 CP, less the level-up's 3
            Assert.Equal(25, UserDataManager.Character.CharacterBase.PlayerCharacter.CP);
        }
    }
}

using System;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// What the quests' tests left: the goblin's scene lost in its own rounds, the search's session rooms, and the
    /// quest point after a completed quest.
    /// </summary>
    public class QuestGapTests
    {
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

            page.Call(page.ControlId("menu") + ".OnSelectionChanged 6");
            page.Call(page.ControlId("buttonReturnStart") + ".buttonReturnQuest.OnClicked");
            var confirm = page.ControlId("divCheckbox", "buttonCancel");
            page.WaitForScript(confirm + "divMessage').text('");
            var count = page.Scripts.Count;
            page.Call(confirm + ".buttonOK.OnClicked");
            QuestTests.Answer(page, confirm + "checkbox').prop('checked')", "false");
            QuestTests.WaitAfter(page, count, ".moveTo(", "{\\\"X\\\":1,\\\"Y\\\":5}");
            QuestTests.WaitAfter(page, count, "addSystemLog('" + UserDataManager.Character.Name + "&nbsp;は全回復しました。'");
            Assert.True(UserDataManager.Character.IsVisible);
            Assert.StartsWith("board:quest-herb--forest@", UserDataManager.Character.Board.Id);
        }
    }
}

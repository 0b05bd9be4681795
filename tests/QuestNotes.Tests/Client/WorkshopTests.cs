/*
 * Exercises the repository, craft and customize windows on a started page. Each test first buys
 * items under a new name with ShopSteps, waits for the board, and then opens a window by clicking
 * its named control. It then checks the system log lines, the item names and the money that
 * follow. Forget is called before each of these clicks. Two tests log in again and check that what
 * was stored, or the customized look, is read back.
 */
using System.Linq;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The windows that the home point's square opens from its text controls (WindowCommand): the repository
    /// (倉庫, BufferOpen), the craft (工房, CraftOpen) and the customize (仕立て屋, CustomizeOpen)
    /// </summary>
    public class WorkshopTests
    {
        /// <summary>
        /// The repository's money set to a value on the page (InputView): OK, and the page's answer for the input
        /// </summary>
        private static void SetRepositoryMoney(ConsoleWebView.ConsoleWebView page, string repository, string value)
        {
            // The money is set as the amount to keep in the repository, not as a change. Going
            // from 50 to "0" withdraws 50.
            page.Forget();
            page.Call(repository + ".buttonMoney.OnClicked");
            var input = page.ControlId("buttonOK", "預けておく金額");
            page.WaitForScript("_.open();");
            page.Call(input + ".buttonOK.OnClicked");
            // The program reads the text input after OK is clicked, and this answers that read
            // with the typed value.
            page.AnswerTask("text').val()", "|" + value);
        }

        private static string OpenRepository(ConsoleWebView.ConsoleWebView page)
        {
            // The board must be ready before its controls can be clicked.
            ShopSteps.WaitForBoard();
            page.Forget();
            page.Call("lean-BufferOpen.container.OnClicked");
            return page.ControlId("buttonRetrieve");
        }

        [Fact]
        public void ThePlayerKeepsAnItemAndMoneyInTheRepositoryFindsThemAfterAFreshLoginAndTakesThemBack()
        {
            var page = ClientHost.Start();
            var name = ShopSteps.NewName("Repo");
            page.Buy(name, 0);
            var repository = OpenRepository(page);
            page.Choose(page.ControlId("buttonGet", "預ける"), 0);
            page.WaitForScript("RepositoryMessage");
            // Before this step the character holds 150, since the check below finds 100 after 50
            // has been kept.
            SetRepositoryMoney(page, repository, "50");
            page.WaitForScript("addSystemLog('50ルド預けました。'");
            page.WaitForScript("RepositoryMessage", "\":50,");
            Assert.Equal(ShopSteps.StartingItemsAnd(), ShopSteps.ItemNames);
            Assert.Equal(100, ShopSteps.Money);

            // After the fresh login, the kept item and the 50 in the repository must come from
            // stored data.
            page = ShopSteps.LoginAgain(name);
            Assert.Null(UserDataManager.User.CharacterItem);
            repository = OpenRepository(page);
            // The repository shows the 50 kept before the login.
            page.WaitForScript(repository + "spanMoeny').text('50')");
            var list = page.ListOf(repository);
            page.WaitForScript("bind" + list + "\\\":{", "ポーション");
            page.Call(list + ".listView.OnSelectionChanged 0");
            page.Call(repository + ".buttonRetrieve.OnClicked");
            SetRepositoryMoney(page, repository, "0");
            page.WaitForScript("addSystemLog('50ルド引き出しました。'");
            Assert.Equal(ShopSteps.StartingItemsAnd("ポーション"), ShopSteps.ItemNames);
            // 100 plus the 50 withdrawn gives 150.
            Assert.Equal(150, ShopSteps.Money);

            // A negative amount is refused.
            SetRepositoryMoney(page, repository, "-1");
            page.WaitForScript("addSystemLog('入力内容が正しくありません。'");
            // 151 is refused. The 150 the character holds is left unchanged by both refusals.
            SetRepositoryMoney(page, repository, "151");
            page.WaitForScript("addSystemLog('入力内容が正しくありません。'");
            Assert.Equal(150, ShopSteps.Money);
            // The User's money is 0 after the refusals.
            Assert.Equal(0, UserDataManager.User.Money);
        }

        /// <summary>
        /// The craft window with the recipe chosen (ハイポーションのレシピ) and the materials at the indexes given, each
        /// the first the character has that matches
        /// </summary>
        private static string Craft(ConsoleWebView.ConsoleWebView page, params int[] materials)
        {
            // Opens the craft window, picks the first recipe offered, and then picks the first
            // offered item for each material index. The OK click starts the craft.
            ShopSteps.WaitForBoard();
            page.Forget();
            page.Call("lean-CraftOpen.container.OnClicked");
            var craft = page.ControlId("buttonEdit");
            page.WaitForScript("),'" + craft + "');");
            page.Call(craft + ".buttonEdit.OnClicked");
            page.Choose(page.ControlId("buttonGet"), 0);
            page.WaitForScript("bind" + craft + ".RecipeName','ハイポーションのレシピ')");
            foreach (var material in materials)
            {
                page.Forget();
                page.Call(craft + ".EditMaterial " + material);
                page.Choose(page.ControlId("buttonGet"), 0);
            }
            page.Call(craft + ".buttonOK.OnClicked");
            return craft;
        }

        [Fact]
        public void TheRecipeWithItsMaterialsMakesAHiPotion()
        {
            var page = ClientHost.Start();
            // Four items are bought, and three of them serve as the materials at indexes 0 to 2.
            page.Buy(ShopSteps.NewName("Craft"), 6, 4, 4, 5);
            var craft = Craft(page, 0, 1, 2);
            page.WaitForScript("bind" + craft + ".ResultName','ハイポーション')");
            page.CloseDialog("素材を使用して、アイテムを作製してもいいですか？", "buttonOK");

            page.WaitForScript("addSystemLog('[ハイポーション]&nbsp;を手に入れた。'");
            page.WaitForScript("addSystemLog('20ルド失った。'");
            Assert.Equal(ShopSteps.StartingItemsAnd("ハイポーション"), ShopSteps.ItemNames);
            // The money is 125 after the 20 lost to the craft.
            Assert.Equal(125, ShopSteps.Money);
        }

        [Fact]
        public void ACraftWithAMaterialMissingIsRefused()
        {
            var page = ClientHost.Start();
            page.Buy(ShopSteps.NewName("NoCraft"), 6, 4, 5);
            // Only two materials are chosen, which is not enough for the recipe.
            Craft(page, 0, 2);

            page.WaitForScript("addSystemLog('素材が足りません。'");
            // Scripts is read while holding its lock, as the other readers of Scripts in these
            // tests do.
            lock (page.Scripts)
            {
                // A refused craft sends no CraftMessage.
                Assert.DoesNotContain(page.Scripts, p => p.Contains("CraftMessage"));
            }
        }

        [Fact]
        public void TheItemsNewLookIsKeptAndReadBackAfterAFreshLogin()
        {
            var page = ClientHost.Start();
            var name = ShopSteps.NewName("Look");
            page.Buy(name, 1);
            ShopSteps.WaitForBoard();
            page.Forget();
            page.Call("lean-CustomizeOpen.container.OnClicked");
            var window = page.ControlId("buttonSelectItem");
            page.WaitForScript("divTitle').text('Customize')");
            page.Call(window + ".buttonSelectItem.OnClicked");
            // the list: the starting potion and short sword, and the short sword bought
            page.Choose(page.ControlId("buttonGet"), 2);
            page.WaitForScript(window + "divTargetName').text('ショートソード')");
            page.Call(window + ".buttonOK.OnClicked");
            // The five inputs are answered in the order the program reads them after OK. Empty
            // answers are sent as "|" alone.
            page.AnswerTask(window + "inputName').val()", "|炎の剣");
            page.AnswerTask(window + "textAreaDescription').val()", "|燃える刃の剣");
            page.AnswerTask(window + "inputEffectText').val()", "|");
            page.AnswerTask(window + "inputSpecialEffectText').val()", "|");
            page.AnswerTask(window + "inputIllustrator').val()", "|");
            page.CloseDialog("固有化を行いますか？", "buttonOK");
            page.WaitForScript("addSystemLog('[ショートソード]をユニークアイテム[炎の剣]にしました。'");

            ShopSteps.LoginAgain(name);
            // After logging in again, exactly one item carries customize data, and its name and
            // description are the ones typed.
            var item = UserDataManager.Character.CharacterBase.CharacterItem.Single(p => p.CustomizeData != null);
            Assert.Equal("炎の剣", item.ActualName);
            Assert.Equal("燃える刃の剣", item.CustomizeData.Description);
        }
    }
}

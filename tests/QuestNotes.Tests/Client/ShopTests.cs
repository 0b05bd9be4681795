using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using QuestNotesCommon.Manager;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The shop of the merchant on the home point's square (ShopCommandConsumer, Panel.ShopPanel), the rules of its cart,
    /// and the help of the other tests: the shop's selector lists, a fresh login
    /// </summary>
    public static class ShopSteps
    {
        /// <summary>
        /// These ids are set by the last OpenShop and used by ClickMerchant and Closed. Being
        /// static, they hold for the page that called OpenShop last.
        /// </summary>
        private static string _merchant;

        private static string _next;

        private static string _panels;


        /// <summary>
        /// A new player (200 ルド) steps next to the merchant (6,2), at (5,3) and opens his shop
        /// </summary>
        public static (string Cart, string Buy, string Wares) OpenShop(this ConsoleWebView.ConsoleWebView page, string name)
        {
            var board = page.EnterBoardAsNewPlayer(name);
            UserDataManager.ConfigData.IsEnableTutorial = false;
            WaitForBoard();
            // The merchant's view is the one moved to (6,2) with no duration.
            _merchant = Regex.Match(page.WaitForScript(".moveTo(", "{\\\"X\\\":6,\\\"Y\\\":2}'),0)"), "return (c\\d+_)\\.moveTo").Groups[1].Value;
            _next = page.ControlId("divNext");
            _panels = page.ControlId("panelRoot");
            // (5,3) is diagonal to the merchant at (6,2), so his double-click below reaches him.
            page.Call(board + ".Tip_Clicked {\"X\":5,\"Y\":3}");
            // its own diagonal step takes 0.7 s (a character of another player who stands there shows at once)
            page.WaitForScript(".moveTo(", "{\\\"X\\\":5,\\\"Y\\\":3}'),0.7)");
            return page.ClickMerchant();
        }

        /// <summary>
        /// The merchant, next to the character, is double-clicked: his event greets (the message window's next) and opens
        /// the shop. Returns the cart, its buy view and the selector of the wares (control ids); the scripts before are forgotten.
        /// </summary>
        public static (string Cart, string Buy, string Wares) ClickMerchant(this ConsoleWebView.ConsoleWebView page)
        {
            // The scripts are forgotten first, so the ids looked up below are the new shop's and
            // not a former visit's.
            page.Forget();
            page.Call(_merchant + ".container.OnDoubleClicked");
            page.WaitForScript("showText('いらっしゃい");
            page.Call(_next + ".OnNext");
            // The cart, buy view and wares selector, in the order of the returned tuple.
            var shop = (page.ControlId("containertabControl"), page.ControlId("buttonDeal"), page.ControlId("buttonGet"));
            // The shop counts as open once the wares list is bound and lists the high potion
            // recipe.
            page.WaitForScript("bind" + page.ListOf(shop.Item3) + ".Items", "ハイポーションのレシピ");
            return shop;
        }

        /// <summary>
        /// Forgets the scripts sent so far, so that the ids found next are those of the views shown next
        /// </summary>
        public static void Forget(this ConsoleWebView.ConsoleWebView page)
        {
            lock (page.Scripts)
            {
                page.Scripts.Clear();
            }
        }

        /// <summary>
        /// The page has closed the shop (PanelContainer): the merchant's event ends, and the board takes clicks again
        /// </summary>
        public static void Closed(this ConsoleWebView.ConsoleWebView page, string panel)
        {
            // The panel id names the panel the page popped.
            page.Call(_panels + ".OnPanelPoped \"|" + panel + "\"");
            WaitForBoard();
        }

        /// <summary>
        /// Waits until the board takes clicks: it is loaded, and no event runs
        /// </summary>
        public static void WaitForBoard()
        {
            Until(() => UserDataManager.MainView.IsEnabledBoard);
        }

        public static void Until(Func<bool> condition)
        {
            // Waits up to 200 × 50 ms = 10 s. It then returns even if the condition never held, so
            // the check is left to the caller's asserts.
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// A new player buys the wares at the indexes given; once they are in the character's items, the shop is closed
        /// </summary>
        public static void Buy(this ConsoleWebView.ConsoleWebView page, string name, params int[] wares)
        {
            var shop = page.OpenShop(name);
            page.Choose(shop.Wares, wares);
            page.Call(shop.Buy + ".buttonDeal.OnClicked");
            // Bought wares add to the two starting items; for example, wares 3, 3 wait for 4
            // names.
            Until(() => ItemNames.Length == StartingItemsAnd().Length + wares.Length);
            page.Closed(shop.Cart);
        }

        /// <summary>
        /// The list (DetailListView) of a view, once bound (the page's calls reach it)
        /// </summary>
        public static string ListOf(this ConsoleWebView.ConsoleWebView page, string view)
        {
            // The list's id is the first c…_ id in the script that adds the view's list container.
            // The second wait is for the bind that ends with that id.
            var list = Regex.Match(page.WaitForScript("addElement('" + view + "containerlistView'"), "<div id=\\\\\"(c\\d+_)").Groups[1].Value;
            page.WaitForScript("),'" + list + "');");
            return list;
        }

        /// <summary>
        /// Chooses the items at the indexes given in a selector's list, one after another
        /// </summary>
        public static void Choose(this ConsoleWebView.ConsoleWebView page, string selector, params int[] indexes)
        {
            var list = page.ListOf(selector);
            foreach (var index in indexes)
            {
                page.Call(list + ".listView.OnSelectionChanged " + index);
                page.Call(selector + ".buttonGet.OnClicked");
            }
        }

        /// <summary>
        /// The program started anew logs in the stored user and its first character, and enters the board (loaded)
        /// </summary>
        public static ConsoleWebView.ConsoleWebView LoginAgain(string name)
        {
            // the page's last hub calls reach the server before the program is closed
            Thread.Sleep(500);
            var page = ClientHost.Start();
            page.Call(page.ShowLoginView() + ".divStart.OnClicked");
            var select = page.ControlId("characterSlot1Div");
            page.WaitForScript("Characters", name);
            // The first character's slot is chosen by the user id + "@0".
            page.Call(select + ".Select \"|" + UserDataManager.User.Id + "@0\"");
            page.Call(select + ".buttonOK.OnClicked");
            page.WaitForScript(".initBoard(");
            WaitForBoard();
            return page;
        }

        public static string[] ItemNames
        {
            // The names are sorted, so they compare with StartingItemsAnd whatever order the
            // server keeps.
            get { return UserDataManager.Character.CharacterBase.CharacterItem.Select(p => p.Item.Name).OrderBy(p => p).ToArray(); }
        }

        /// <summary>
        /// The item names of a new character (the server gives it a potion and a short sword) with those given, as ItemNames
        /// </summary>
        public static string[] StartingItemsAnd(params string[] items)
        {
            return new[] { "ポーション", "ショートソード" }.Concat(items).OrderBy(p => p).ToArray();
        }

        public static int Money
        {
            get { return UserDataManager.Character.CharacterBase.PlayerCharacter.Money; }
        }

        public static string NewName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Remove(6);
        }
    }

    public class ShopTests
    {
        [Fact]
        public void ThePlayerBuysOneWareThenACartOfSeveralSellsOneAndFindsThemAfterAFreshLogin()
        {
            var page = ClientHost.Start();
            var name = ShopSteps.NewName("Shop");
            var shop = page.OpenShop(name);
            // Ware 0 is a potion at 50 ルド: 200 − 50 = 150.
            page.Choose(shop.Wares, 0);
            page.Call(shop.Buy + ".buttonDeal.OnClicked");
            page.WaitForScript("addSystemLog('50ルド失った。'");
            page.WaitForScript("addSystemLog('[ポーション]&nbsp;を手に入れた。'");
            Assert.Equal(150, ShopSteps.Money);

            page.Closed(shop.Cart);
            shop = page.ClickMerchant();
            // Wares 4, 4 and 5 are two herbs and a clear water for 25 L, so money is 125 until the
            // sale.
            page.Choose(shop.Wares, 4, 4, 5);
            page.WaitForScript(shop.Buy + "spanPrice').text('25 L')");
            page.Call(shop.Buy + ".buttonDeal.OnClicked");
            page.WaitForScript("addSystemLog('25ルド失った。'");
            page.WaitForScript("addSystemLog('[清水]&nbsp;を手に入れた。'");

            page.Closed(shop.Cart);
            shop = page.ClickMerchant();
            var tabs = page.ControlId("navbar");
            page.Forget();
            page.Call(tabs + ".OnSelectionChanged 1");
            var sell = page.ControlId("buttonDeal", "売却");
            var own = page.ControlId("buttonGet");
            page.WaitForScript("bind" + page.ListOf(own), "ポーション");
            // The own item at index 3 is sold. The logs show it is a potion, sold for 25 ルド: 125 +
            // 25 = 150.
            page.Choose(own, 3);
            page.Call(sell + ".buttonDeal.OnClicked");
            page.WaitForScript("addSystemLog('25ルド手に入れた。'");
            page.WaitForScript("addSystemLog('[ポーション]&nbsp;を失った。'");
            Assert.Equal(150, ShopSteps.Money);

            // After a fresh login the server's data holds the same: 150 ルド, the starting items,
            // the water and both herbs, one potion having been bought and one sold.
            ShopSteps.LoginAgain(name);
            Assert.Equal(150, ShopSteps.Money);
            Assert.Equal(ShopSteps.StartingItemsAnd("清水", "薬草", "薬草"), ShopSteps.ItemNames);
        }

        [Fact]
        public void BuyingPastTheMoneyIsCancelledWithTheLogsMessage()
        {
            var page = ClientHost.Start();
            var shop = page.OpenShop(ShopSteps.NewName("Poor"));
            // Two of ware 3 cost more than the 200 ルド.
            page.Choose(shop.Wares, 3, 3);
            page.Call(shop.Buy + ".buttonDeal.OnClicked");

            page.WaitForScript("addSystemLog('取引をキャンセルしました。お金が足りません。'");
            lock (page.Scripts)
            {
                // No script names ShopMessage: the refusal comes without a purchase being sent.
                Assert.DoesNotContain(page.Scripts, p => p.Contains("ShopMessage"));
            }
            Assert.Equal(200, ShopSteps.Money);
        }

        [Fact]
        public void ACartPastTheItemsACharacterCarriesIsRefused()
        {
            var page = ClientHost.Start();
            var shop = page.OpenShop(ShopSteps.NewName("Heavy"));
            // Twenty-one of ware 5 is past what a character may carry with its two starting items.
            page.Choose(shop.Wares, Enumerable.Repeat(5, 21).ToArray());
            page.Call(shop.Buy + ".buttonDeal.OnClicked");

            page.WaitForScript("addSystemLog('所持数が最大を超えるため購入できません。'");
            lock (page.Scripts)
            {
                Assert.DoesNotContain(page.Scripts, p => p.Contains("ShopMessage"));
            }
            // The refused cart leaves the items unchanged.
            Assert.Equal(ShopSteps.StartingItemsAnd(), ShopSteps.ItemNames);
        }
    }
}

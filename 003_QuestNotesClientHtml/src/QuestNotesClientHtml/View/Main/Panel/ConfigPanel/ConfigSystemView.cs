/*
 * Handles the system menu: each button either opens a dialog or moves the app to another screen.
 * Character selection waits for the select view's result on the dispatcher. On true, it rebuilds
 * the main screen by removing the enclosing LayoutRootView from the web view's root control and
 * adding a new one. The quest and home buttons share ReturnConfirmView and differ only in
 * IsReturnToHome. Return to start goes through the board navigator, and return to title goes
 * through AppStateUtility.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Entrance.CharacterSelect;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesClientHtml.Utility;

namespace QuestNotesClientHtml.View.Main.Panel.ConfigPanel
{
    public class ConfigSystemView : HtmlControlBase
    {
        HtmlElement container;
        HtmlElement buttonReturnStart;
        HtmlElement buttonReturnQuest;
        Button buttonReturnHome;
        Button buttonnSelectCharacter;
        Button buttonReturnTitle;
        Button buttonReturnFeedback;

        public ConfigSystemView()
        {
            this.InitializeComponent();
            this.buttonReturnStart.Clicked += this.buttonReturnStart_Clicked;
            this.buttonReturnQuest.Clicked += this.buttonReturnQuest_Clicked;
            this.buttonReturnHome.Clicked += this.buttonReturnHome_Clicked;
            this.buttonReturnTitle.Clicked += this.buttonReturnTitle_Clicked;
            this.buttonReturnFeedback.Clicked += this.buttonReturnFeedback_Clicked;
            this.buttonnSelectCharacter.Clicked += this.buttonnSelectCharacter_Clicked;
        }

        private void buttonnSelectCharacter_Clicked(object sender, HtmlElementEventArgs e)
        {
            var characterSelectView = new CharacterSelectView();
            characterSelectView.Show().ContinueWithOnDispatcher(taskSelectCharacterResult =>
            {
                // Only an explicit true result rebuilds the screen; false or no result leaves the
                // current layout as it is.
                if (taskSelectCharacterResult.Result == true)
                {
                    // The layout that contains this panel is swapped for a fresh LayoutRootView,
                    // so the main screen is built again from scratch rather than updated in place.
                    var playerCharacterView = this.FindParent<LayoutRootView>();
                    BindManager.Instance.WebView.RootControl.Remove(playerCharacterView);
                    BindManager.Instance.WebView.RootControl.Add(new LayoutRootView());
                }
            });
        }

        private void buttonReturnFeedback_Clicked(object sender, HtmlElementEventArgs e)
        {
            var windowView = new WindowView<FeedbackWindowView>();
            // Wraps the feedback content in the generic window and shows it without waiting for a
            // result.
            windowView.Show();
        }

        private void buttonReturnTitle_Clicked(object sender, HtmlElementEventArgs e)
        {
            AppStateUtility.ReturnToLoginView();
        }

        private void buttonReturnHome_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Same confirmation dialog as the quest button; setting IsReturnToHome to true makes
            // it target home instead.
            var returnHomeCheckView = new ReturnConfirmView() { IsReturnToHome = true };
            returnHomeCheckView.Show();
        }

        private void buttonReturnQuest_Clicked(object sender, HtmlElementEventArgs e)
        {
            // IsReturnToHome is left at its default here, unlike in the home button's handler.
            var returnCheckView = new ReturnConfirmView();
            returnCheckView.Show();
        }

        private void buttonReturnStart_Clicked(object sender, HtmlElementEventArgs e)
        {
            UserDataManager.BoardNavigator.ReturnEnterBoard();
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.buttonReturnStart = this.FindElement("buttonReturnStart");
            this.buttonReturnQuest = this.FindElement("buttonReturnQuest");
            this.buttonReturnHome = this.FindElement<Button>("buttonReturnHome");
            this.buttonnSelectCharacter = this.FindElement<Button>("buttonnSelectCharacter");
            this.buttonReturnTitle = this.FindElement<Button>("buttonReturnTitle");
            this.buttonReturnFeedback = this.FindElement<Button>("buttonReturnFeedback");
        }
    }
}

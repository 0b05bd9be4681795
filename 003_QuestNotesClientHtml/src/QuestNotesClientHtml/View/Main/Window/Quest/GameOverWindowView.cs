/*
 * A game-over dialog that lets the user close it, return to the quest, or return home. The
 * constructor takes the elements from markup, wires the click handlers, and subscribes to Loading
 * and Loaded. On Loading, the return-to-quest button is hidden when the user is not in a quest.
 * Both return buttons open a ReturnConfirmView and differ only in whether IsReturnToHome is set.
 */
namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    using PhoneGapSharpCore.Document;
    using PhoneGapSharpCore.Document.Elements;
    using QuestNotesCommon.Manager;
    using System;

    public class GameOverWindowView : WindowViewBase
    {
        private HtmlElement container;
        private HtmlElement buttonReturnQuest;
        private Button buttonReturnHome;
        private Button buttonClose;

        public GameOverWindowView()
        {
            // InitializeComponent must run before the subscriptions below, because they use the
            // button fields it fills.
            this.InitializeComponent();
            this.buttonClose.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonClose_Clicked);
            this.buttonReturnHome.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonReturnHome_Clicked);
            this.buttonReturnQuest.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonReturnQuest_Clicked);
            base.Loading += new EventHandler<EventArgs>(this.GameOverWindowView_Loading);
            base.Loaded += new EventHandler<EventArgs>(this.GameOverWindowView_Loaded);
        }

        private void GameOverWindowView_Loaded(object sender, EventArgs e)
        {
            this.Title = "GameOver";
        }

        private void GameOverWindowView_Loading(object sender, EventArgs e)
        {
            // The button is only ever hidden here. Nothing in this class makes it visible again.
            if (!UserDataManager.IsInQuest())
            {
                this.buttonReturnQuest.Visibility = Visibility.Invisible;
            }
        }

        private void buttonReturnQuest_Clicked(object sender, HtmlElementEventArgs e)
        {
            // IsReturnToHome keeps its default here, unlike in the home button's handler below.
            ReturnConfirmView confirmView = new ReturnConfirmView();
            confirmView.Show();
        }

        private void buttonReturnHome_Clicked(object sender, HtmlElementEventArgs e)
        {
            ReturnConfirmView confirmView = new ReturnConfirmView();
            confirmView.IsReturnToHome = true;
            confirmView.Show();
        }

        private void buttonClose_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Window is the enclosing WindowView found by WindowViewBase, so closing it dismisses
            // this whole dialog.
            this.Window.Close();
        }

        public override double WindowWidth
        {
            get
            {
                return 500.0;
            }
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.buttonReturnQuest = base.FindElement("buttonReturnQuest");
            this.buttonReturnHome = base.FindElement<Button>("buttonReturnHome");
            this.buttonClose = base.FindElement<Button>("buttonClose");
        }
    }
}

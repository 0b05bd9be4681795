/*
 * Shows a login-status button that opens a context menu anchored at the button. Picking Online,
 * Away or Busy in that menu closes it and passes the chosen status to the player character.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Board
{
    public class LoginStatusView : HtmlControlBase
    {
        HtmlElement container;
        HtmlElement buttonLoginStatus;

        public LoginStatusView()
        {
            InitializeComponent();

            CascadeDataContextEnabled = false;

            buttonLoginStatus.Clicked += ButtonLoginStatus_Clicked;
        }

        void ButtonLoginStatus_Clicked(object sender, HtmlElementEventArgs e)
        {
            LoginStatusViewMenu menu = new LoginStatusViewMenu();
            // The menu is placed by the button's GlobalId, and a new menu instance is built on
            // each click.
            menu.ShowAt(buttonLoginStatus.GlobalId);
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.buttonLoginStatus = base.FindElement("buttonLoginStatus");
        }
    }

    public class LoginStatusViewMenu : ContextMenuBase
    {
        HtmlElement container;
        HtmlElement buttonOnline;
        HtmlElement buttonAway;
        HtmlElement buttonBusy;

        public LoginStatusViewMenu()
        {
            InitializeComponent();

           buttonAway.Clicked += ButtonAway_Clicked;
           buttonBusy.Clicked += ButtonBusy_Clicked;
           buttonOnline.Clicked += ButtonOnline_Clicked;
        }

        void ButtonOnline_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Each option closes the menu first and only then changes the status.
            Close(true);

            UserDataManager.Character.CharacterBase.PlayerCharacter.ChangeLoginStatus(LoginStatus.Online);
        }

        void ButtonBusy_Clicked(object sender, HtmlElementEventArgs e)
        {
            Close(true);

            UserDataManager.Character.CharacterBase.PlayerCharacter.ChangeLoginStatus(LoginStatus.Busy);
        }

        void ButtonAway_Clicked(object sender, HtmlElementEventArgs e)
        {
            Close(true);

            UserDataManager.Character.CharacterBase.PlayerCharacter.ChangeLoginStatus(LoginStatus.Away);
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.buttonOnline = base.FindElement("buttonOnline");
            this.buttonAway = base.FindElement("buttonAway");
            this.buttonBusy = base.FindElement("buttonBusy");
        }
    }
}

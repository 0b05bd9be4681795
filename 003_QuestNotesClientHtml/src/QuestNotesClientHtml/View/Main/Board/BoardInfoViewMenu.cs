/*
 * Provides a context menu for the board info view. Each button handler closes the menu first and
 * then acts on shared UserDataManager state: it toggles the player character's private flag,
 * toggles a local skip flag that may start skip mode, centres the board on the character's
 * location, toggles auto mode, or asks to switch to the active scene. The constructor fills the
 * button fields through InitializeComponent and only then attaches the click handlers.
 */
using QuestNotesCommon.Manager;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Board
{
    public class BoardInfoViewMenu : ContextMenuBase
    {
        HtmlElement container;
        HtmlElement buttonActivate;
        HtmlElement buttonFocus;
        HtmlElement buttonSkip;
        HtmlElement buttonAuto;
        HtmlElement buttonPrivate;

        /// <summary>
        /// A local toggle flipped on every skip click. It is separate from EventManager.SkipState:
        /// setting it to false calls nothing, so it only decides whether TrySkipMode is attempted.
        /// </summary>
        bool _isSkipMode;

        public BoardInfoViewMenu()
        {
            // This must run before the subscriptions below, because the button fields stay null
            // until FindElement assigns them.
            this.InitializeComponent();
            buttonActivate.Clicked += buttonActivate_Clicked;
            buttonAuto.Clicked += buttonAuto_Clicked;
            buttonFocus.Clicked += buttonFocus_Clicked;
            buttonSkip.Clicked += buttonSkip_Clicked;
            buttonPrivate.Clicked += ButtonPrivate_Clicked;
        }

        private void ButtonPrivate_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(true);
            // Reads the current private flag and passes its negation, so each click flips it.
            var isInPrivate = !UserDataManager.Character.CharacterBase.PlayerCharacter.IsInPrivate;
            UserDataManager.Character.CharacterBase.PlayerCharacter.ChangeIsInPrivate(isInPrivate);
        }

        void buttonSkip_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(true);
            _isSkipMode = !_isSkipMode;

            // Example: the first click sets the flag to true and calls TrySkipMode unless skip
            // mode is already on. The second click sets it to false and does nothing. The third
            // click tries again.
            if (_isSkipMode && !UserDataManager.EventManager.SkipState.IsSkipMode)
            {
                UserDataManager.EventManager.SkipState.TrySkipMode();
            }
        }

        void buttonFocus_Clicked(object sender, HtmlElementEventArgs e)
        {
            Close(true);

            // Focusing is refused while the board is hidden; a message is logged instead.
            if (UserDataManager.MainView.BoardView.IsVisible == false)
            {
                UserDataManager.MainView.LogView.AddMessage("現在ボードが表示されていません。", null);
                return;
            }

            UserDataManager.MainView.FocusBoard(UserDataManager.Character.Location);
        }

        void buttonAuto_Clicked(object sender, HtmlElementEventArgs e)
        {
            Close(true);
            UserDataManager.EventManager.ToggleAutoMode();
        }

        void buttonActivate_Clicked(object sender, HtmlElementEventArgs e)
        {
            Close(true);

            // A Round of -1 is treated as not yet in the active scene. Activation then also needs
            // BoardData.IsAllowActivate and MainView.IsEnabledBoard; any other Round logs that the
            // scene is already active.
            if (UserDataManager.Character.Board.Round == -1)
            {
                if (UserDataManager.BoardData.IsAllowActivate && UserDataManager.MainView.IsEnabledBoard)
                {
                    UserDataManager.ActionManager.Activate(UserDataManager.Character, null);
                }
                else
                {
                    UserDataManager.MainView.LogView.AddMessage("現在はアクティブシーンに切り替えられません。", null);
                    return;
                }
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("既にアクティブシーンです。", null);
            }

        }

        void InitializeComponent()
        {
            container = FindElement("container");
            buttonActivate = FindElement("buttonActivate");
            buttonFocus = FindElement("buttonFocus");
            buttonSkip = FindElement("buttonSkip");
            buttonAuto = FindElement("buttonAuto");
            buttonPrivate = FindElement("buttonPrivate");
        }
    }
}

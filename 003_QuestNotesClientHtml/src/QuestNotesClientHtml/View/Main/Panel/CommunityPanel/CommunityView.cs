/*
 * Hosts the community panel as a tab control with board, room, party and friend tabs. The board,
 * room and party views stay reachable through properties so other code can drive them, for example
 * by calling SetBoard on BoardView. Switching tabs shows a tutorial chosen by tab index, and the
 * panel's show and close hooks do nothing.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class CommunityView : HtmlControlBase, IPanel
    {
        TabControl tabControl;

        public TabControl TabControl
        {
            get { return tabControl; }
        }

        public CommunityBoardView BoardView { get; set; }
        public PartyView PartyView { get; set; }
        public RoomView RoomView { get; set; }

        public CommunityView()
        {
            this.InitializeComponent();

            this.BoardView = new CommunityBoardView();
            this.PartyView = new PartyView();
            this.RoomView = new RoomView();

            tabControl.AddTab(BoardView, "ボード");
            tabControl.AddTab(this.RoomView, "ルーム");
            tabControl.AddTab(this.PartyView, "パーティー");
            // The friend view is created inline and not kept in a property, so only its tab refers
            // to it.
            tabControl.AddTab(new CommunityFriendView(), "フレンド");

            tabControl.SelectionChanged += tabControl_SelectionChanged;
        }

        void tabControl_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            // The indexes follow the AddTab order above: 1 is room, 2 is party and 3 is friend,
            // while index 0, the board tab, shows no tutorial. Reordering the tabs means changing
            // these numbers too.
            if (tabControl.SelectedIndex == 1)
            {
                TutorialUtility.ShowTutorial(TutorialType.CustumView_First);
            }
            else if (tabControl.SelectedIndex == 2)
            {
                TutorialUtility.ShowTutorial(TutorialType.CustumView_Party);
            }
            else if (tabControl.SelectedIndex == 3)
            {
                TutorialUtility.ShowTutorial(TutorialType.CustumView_Friend);
            }
        }

        public void OnShowed()
        {

        }
        public void OnClosed()
        {

        }

        private void InitializeComponent()
        {
            tabControl = this.FindControl<TabControl>("tabControl");
        }
    }
}

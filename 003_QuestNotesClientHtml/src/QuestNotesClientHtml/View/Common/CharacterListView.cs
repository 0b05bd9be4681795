/*
 * Shows a list of Character entries and, when one is double-clicked or held, opens a
 * CharacterTagViewMenu for it at the cursor. The selection is read from the inner listView at the
 * moment of the gesture.
 */
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Utility;
using QuestNotesClientHtml.View.Main.CharacterTag;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
namespace QuestNotesClientHtml.View.Common
{

    public class CharacterListView : HtmlControlBase
    {
        #region Field
        private ListView listView;

        

        #endregion

        #region Constructor

        public CharacterListView()
        {
            InitializeComponent();
            listView.DoubleClicked += listView_DoubleClicked;
            // Holding, as on a touch screen, reuses the double-click handler, so both gestures
            // open the same menu.
            listView.Holded += listView_DoubleClicked;
        }

        #endregion
        #region Event

        void listView_DoubleClicked(object sender, HtmlElementEventArgs e)
        {
            // No menu opens when nothing is selected or the selected item is not a Character,
            // since SelectedItem then yields null.
            var detailData = SelectedItem;
            if (detailData == null)
            {
                return;
            }
            var flyout = new CharacterTagViewMenu(detailData);
            flyout.ShowAtCursorLocation();
        }

        

        #endregion

        public Character SelectedItem
        {
            get
            {
                return this.listView.SelectedItem as Character;
            }
        }
        private void InitializeComponent()
        {
            this.listView = this.FindElement<ListView>("listView");
        }
    }
}

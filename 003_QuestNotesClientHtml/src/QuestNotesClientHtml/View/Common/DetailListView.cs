/*
 * Lists IDetailData items and, on double-click or hold, opens a DetailListViewMenu for the
 * selected one. Four settable properties are copied into InjectionDictionary while loading, so
 * each use can configure the list; the defaults bind to Items as text, with Description as the
 * option property and empty option text. Hover is called from script with an item index and a
 * flag, and passes that item's visibility change to DetailUtility.
 */
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Interface;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
namespace QuestNotesClientHtml.View.Common
{

    public class DetailListView : HtmlControlBase
    {
        #region Field
        private ListView listView;

        public string BindSourcePropertyName { get; set; }

        public string BindType { get; set; }

        public string OptionPropertyName { get; set; }

        public string OptionText { get; set; }

        #endregion

        #region Constructor

        public DetailListView()
        {
            InitializeComponent();
            this.BindSourcePropertyName = "Items";
            this.BindType = "text";
            this.OptionPropertyName = "Description";
            this.OptionText = "";
            // The properties are read in the Loading handler rather than here, so values assigned
            // after construction but before loading still take effect.
            Loading += DetailListView_Loading;
            listView.DoubleClicked += listView_DoubleClicked;
            listView.Holded += listView_DoubleClicked;
        }

        #endregion
        #region Event

        void listView_DoubleClicked(object sender, HtmlElementEventArgs e)
        {

            if (SelectedItem != null)
            {
                var flyout = new DetailListViewMenu(SelectedItem);
                flyout.ShowAtCursorLocation();
            }
        }

        void DetailListView_Loading(object sender, System.EventArgs e)
        {
            this.InjectionDictionary["bindPropertyName"] = this.BindSourcePropertyName;
            this.InjectionDictionary["optiontext"] = this.OptionText;
            this.InjectionDictionary["bindtype"] = this.BindType;
            this.InjectionDictionary["propertyName"] = this.OptionPropertyName;
        }
        #endregion

        public IDetailData SelectedItem
        {
            get
            {
                return this.listView.SelectedItem as IDetailData;
            }
        }

        [ScriptCallable(typeof(ScriptCaller<DetailListView, int, bool>))]
        public void Hover(int index,bool hover)
        {
            // index must be a valid position in ItemSource; an item that is not IDetailData
            // reaches ChangeVisiblity as null.
            QuestNotesClientHtml.Utility.DetailUtility.ChangeVisiblity(this.listView.ItemSource[index] as IDetailData, hover, false);
        }

        private void InitializeComponent()
        {
            this.listView = this.FindElement<ListView>("listView");
        }
    }
}

/*
 * Context menu for one IDetailData item, offering two actions: open its DetailView, or clear its
 * customization data. Construction first collapses both action rows, then SetVisible reopens the
 * detail row and, only when the item allows it, the clear row. Each action closes the menu with
 * Close(true) after it runs.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Interface;
using QuestNotesCommon.View;
namespace QuestNotesClientHtml.View.Common
{

    using QuestNotesClientHtml.View.Main.Panel;

    public class DetailListViewMenu : ContextMenuBase
    {
        #region Field

        private IDetailData _detailData;

        private HtmlElement container;
        private HtmlElement divClearCustomize;
        private Button buttonClearCustomize;
        private HtmlElement divDetail;
        private Button buttonDetail;
        #endregion

        #region Constructor

        public DetailListViewMenu(IDetailData detailData)
        {
            InitializeComponent();
            _detailData = detailData;
            this.buttonDetail.Clicked += ButtonDetail_Clicked;
            this.buttonClearCustomize.Clicked += ButtonClearCustomize_Clicked;
            // HideAllButtons must run before SetVisible, and _detailData must already be assigned,
            // since SetVisible reads it to decide which rows to show.
            HideAllButtons();
            SetVisible();
        }
        #endregion

        #region Event



        void ButtonClearCustomize_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The cast is checked again here because the handler is wired for every item,
            // including those whose clear row stays hidden.
            var customizable = _detailData as ICustomizable;
            if (customizable != null)
            {
                customizable.ClearCustomizeData();
            }
            this.Close(true);
        }

        void ButtonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {
            DetailView.Show(_detailData);
            this.Close(true);
        }
        #endregion




        #region Method
        void HideAllButtons()
        {
            divDetail.Visibility = Visibility.Collapsed;
            divClearCustomize.Visibility = Visibility.Collapsed;
        }

        void SetVisible()
        {
            divDetail.Visibility = Visibility.Visible;
            var customizable = _detailData as ICustomizable;
            if (customizable != null)
            {
                // The clear row appears only when the item is ICustomizable, currently holds
                // customize data, and IsOwnData returns true.
                if (customizable.HasCustomizeData && _detailData.IsOwnData())
                {
                    divClearCustomize.Visibility = Visibility.Visible;
                }
            }


        }
        #endregion


        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divClearCustomize = this.FindElement("divClearCustomize");
            this.buttonClearCustomize = this.FindElement<Button>("buttonClearCustomize");
            this.divDetail = this.FindElement("divDetail");
            this.buttonDetail = this.FindElement<Button>("buttonDetail");
        } 
    }
}

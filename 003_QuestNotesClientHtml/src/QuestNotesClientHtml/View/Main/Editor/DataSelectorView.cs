/*
 * Builds a control that looks up its "container" element from its markup and then creates a
 * DataSelectorViewModel, which it keeps in a private field.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Extend;
using QuestNotesCommon.ViewModel.Editor;
using QuestNotesCommon.Dependency;

namespace QuestNotesClientHtml.View.Main.Editor
{
    public class DataSelectorView :HtmlControlBase
    {
        private DataSelectorViewModel _viewModel;
        private HtmlElement container;

        public DataSelectorView()
        {
            this.InitializeComponent();
            this._viewModel = new DataSelectorViewModel();
        }
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
        }
    }
}

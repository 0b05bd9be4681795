/*
 * Shows one system message at a time from its view model. Added writes the text and shows the
 * view, and the cancel button appears only when the message carries an Action. Removed hides the
 * view again. Clicking cancel forwards to the view model's Cancel.
 */
using System;

namespace QuestNotesClientHtml.View.Main
{
    using PhoneGapSharpCore.Document;
    using QuestNotesCommon.Extend;
    using PhoneGapSharpCore;
    using QuestNotesCommon.View;
    using QuestNotesCommon.ViewModel;

    /// <summary>システムメッセージビュー</summary>
    public class SystemMessageView : HtmlControlBase, ISystemMessageView
    {
        SystemMessageViewModel _viewModel;

        HtmlElement container;
        HtmlElement content;
        HtmlElement spanText;
        HtmlElement buttonCancel;

        /// <summary>ビューモデル</summary>
        public SystemMessageViewModel ViewModel
        {
            get
            {
                return this._viewModel;
            }
        }

        /// <summary>システムメッセージビュー</summary>
        public SystemMessageView()
        {
            InitializeComponent();

            this._viewModel = new SystemMessageViewModel();
            this._viewModel.Added += _viewModel_Added;
            this._viewModel.Removed += _viewModel_Removed;
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            // The width is set to the screen width once, at construction.
            this.Width = Screen.Width;
        }

        void InitializeComponent()
        {
            container = FindElement("container");
            content = FindElement("content");
            spanText = FindElement("spanText");
            buttonCancel = FindElement("buttonCancel");
        }

        void _viewModel_Removed(object sender, EventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        void _viewModel_Added(object sender, QuestNotesCommon.Extend.EventArgs<SystemMessage> e)
        {
            this.spanText.Text = e.Value.Text;
            this.Visibility = Visibility.Visible;
            // A message without an Action hides the cancel button, so a stale button from an
            // earlier message does not remain.
            if (e.Value.Action != null)
            {
                this.buttonCancel.Visibility = Visibility.Visible;
            }
            else
            {
                this.buttonCancel.Visibility = Visibility.Collapsed;
            }

        }

        void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this._viewModel.Cancel();
        }
    }
}

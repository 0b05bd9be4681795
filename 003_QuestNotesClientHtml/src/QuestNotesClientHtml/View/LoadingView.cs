/*
 * Loading indicator whose Text is copied into the header element. The ui-icon-loading class is
 * added to divIcon whenever the view becomes shown and removed on any other visibility.
 */
using PhoneGapSharpCore.Document;
using System;

namespace QuestNotesClientHtml.View
{
    public class LoadingView : HtmlControlBase
    {
        private const string IconClassName = "ui-icon-loading";
        private string _text;

        private HtmlElement container;
        private HtmlElement divIcon;
        private HtmlElement headerText;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                // headerText is found in the constructor, so Text can be set any time after
                // construction.
                headerText.Text = value;
            }
        }

        public LoadingView()
        {
            InitializeComponent();
            VisibilityChanged += LoadingView_VisibilityChanged;
        }

        private void LoadingView_VisibilityChanged(object sender, EventArgs e)
        {
            if (Visibility == Visibility.Show)
            {
                divIcon.AddCssClass(IconClassName);
            }
            else
            {
                divIcon.RemoveCssClass(IconClassName);
            }
        }

        private void InitializeComponent()
        {
            container = this.FindElement("container");
            divIcon = this.FindElement("divIcon");
            headerText = this.FindElement("headerText");
        }

    }
}

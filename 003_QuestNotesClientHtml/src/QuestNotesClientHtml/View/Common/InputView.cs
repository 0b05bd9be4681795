/*
 * Popup that asks for one value. Header, PlaceHolder, the initial Value and the lowercased
 * InputType are injected when it loads, and the typed text is copied back into Value only when the
 * user confirms. OK and Enter close with true; Cancel closes with false and leaves Value
 * unchanged.
 */
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Dependency;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
namespace QuestNotesClientHtml.View.Common
{

    public class InputView : PopupView
    {
        #region Field
        private TextBox text;
        private HtmlElement buttonOK;
        private HtmlElement buttonCancel; 
        #endregion

        #region Property

        public InputType InputType { get; set; }

        public string Header { get; set; }

        public string PlaceHolder { get; set; }

        public string Value { get; set; }

        #endregion

        #region Constructor

        public InputView()
        {
            this.InputType = View.Common.InputType.Text;
            this.Header = "";
            this.Value = "";
            this.PlaceHolder = "";
            // The defaults are set first, and the Loading handler reads them later, so callers can
            // override them after construction.
            this.InitializeComponent();
            Loading += InputView_Loading;
            this.buttonOK.Clicked += buttonOK_Clicked;
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            this.text.KeyUp += text_KeyUp;
        }

        void text_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                // Enter first blurs the box, then copies its value and closes, as the OK button
                // does.
                this.text.Blur();
                this.Value = this.text.Value;
                this.Close(true);
            }
        }
        #endregion

        #region Event

        void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            Close(false);
        }

        void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Value = this.text.Value;
            Close(true);
        }

        void InputView_Loading(object sender, System.EventArgs e)
        {
            this.InjectionDictionary["type"] = this.InputType.ToString().ToLower();

            this.InjectionDictionary["header"] = this.Header;
            this.InjectionDictionary["placeHolder"] = this.PlaceHolder;
            // Value here is the initial text shown; on confirmation it is overwritten with the
            // entered text.
            this.InjectionDictionary["value"] = this.Value;
        }
        #endregion

        private void InitializeComponent()
        {
            this.text = this.FindElement<TextBox>("text");
            this.buttonOK = this.FindElement("buttonOK");
            this.buttonCancel = this.FindElement("buttonCancel");
        } 
    }
}

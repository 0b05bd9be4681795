/*
 * Text-entry control that reports the entered text through its OKClicked event when the OK button
 * is clicked or Enter is released in the text box. The constructor looks up the markup elements
 * before it attaches handlers to them. IsEnabled is read only when Loaded fires, so a caller must
 * set it before the control loads for it to disable the OK button.
 */
using System;
using QuestNotesCommon.Command;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Panel;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Window.Message
{
    public class MessageInputView : HtmlControlBase
    {
        private HtmlElement container;
        private HtmlElement divInput;
        private TextBox textBox;
        private Button buttonOK;

        public Boolean IsEnabled { get; set; }

        public MessageInputView()
        {
            this.IsEnabled = true;
            this.InitializeComponent();
            this.textBox.KeyUp += this.textBox_KeyUp;
            this.buttonOK.Clicked += this.buttonOK_Clicked;
            this.Loaded += this.MessageInputView_Loaded;
        }

        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                // Focus leaves the text box before the event is raised, so Enter submits the same
                // way the button does.
                this.textBox.Blur();
                this.Ok();
            }
        }

        private void MessageInputView_Loaded(object sender, EventArgs e)
        {
            if (this.IsEnabled == false)
            {
                this.buttonOK.IsEnabled = false;
            }
        }

        private void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Ok();
        }

        private void Ok()
        {
            var value = this.textBox.Value;
            // The text is passed exactly as the box holds it, with no trimming or validation, so
            // subscribers must check for empty input themselves.
            this.OnOKClicked(new QuestNotesCommon.Extend.EventArgs<String>(value));
        }

        public event EventHandler<QuestNotesCommon.Extend.EventArgs<String>> OKClicked;

        protected virtual void OnOKClicked(QuestNotesCommon.Extend.EventArgs<String> e)
        {
            if (this.OKClicked != null)
            {
                this.OKClicked(this, e);
            }
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divInput = this.FindElement("divInput");
            this.textBox = this.FindElement<TextBox>("textBox");
            this.buttonOK = this.FindElement<Button>("buttonOK");
        }

    }
}

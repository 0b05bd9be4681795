/*
 * Reply panel that embeds a MailSenderView with the recipient locked. To passes straight through
 * to the embedded form's recipient box, so setting it before opening fills the form. The cancel
 * button closes only this panel.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using QuestNotesCommon;
using QuestNotesCommon.Extend;
using QuestNotesCommon.ViewModel.Mail;
using QuestNotesCommon.ViewModel.Board;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesCommon.Model.Entity;
using PhoneGapSharpCore.Json;

namespace QuestNotesClientHtml.View.Main.Panel.MailPanel
{
    public class MailReplyView : HtmlControlBase
    {
        private HtmlElement container;
        private HtmlElement buttonCancel;

        private MailSenderView mailSenderView;
        /// <summary>
        /// Keeps no value of its own; it reads and writes the embedded form's recipient text box.
        /// </summary>
        public string To
        {
            get
            {
                return mailSenderView.To;
            }
            set
            {
                mailSenderView.To = value;
            }
        }

        public MailReplyView()
        {
            InitializeComponent();
            // Disables both the recipient box and its picker button, so a reply can only go to the
            // preset sender.
            mailSenderView.IsToEditable = false;
            buttonCancel.Clicked += buttonCancel_Clicked;
        }

        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            PanelContainer.Instance.Close(this);
        }

        private void InitializeComponent()
        {
            container = FindElement("container");
            buttonCancel = FindElement("buttonCancel");
            mailSenderView = FindControl<MailSenderView>("mailSenderView");
        }
    }
}

/*
 * Shows one mail in a panel. Assigning Mail at once runs Refresh, which fills the header fields,
 * decides whether a reply is allowed, sizes the content area and marks the mail read. The reply
 * button opens one MailReplyView that is reused for every mail, with its recipient set to the
 * sender's character id. The cancel button closes this panel through PanelContainer.
 */
using System.Linq;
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
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.Panel.MailPanel
{
    public class MailReadView : HtmlControlBase
    {
        /// <summary>
        /// Created once in the constructor and reused for every reply; its To is overwritten on
        /// each reply click.
        /// </summary>
        private MailReplyView _replySenderView;

        private Mail _mail;
        public Mail Mail
        {
            get
            {
                return _mail;
            }
            set
            {
                // The setter refreshes right after storing, so the value must be a non-null mail
                // because Refresh reads its fields at once.
                _mail = value;
                Refresh();
            }
        }

        private HtmlElement container;
        private HtmlElement divHeader;
        private HtmlElement divData;
        private HtmlElement spanFrom;
        private HtmlElement spnTo;

        private HtmlElement buttonCancel;
        private HtmlElement divContent;
        private HtmlElement buttonReply;

        public MailReadView()
        {
            InitializeComponent();
            _replySenderView = new MailReplyView();
            CascadeDataContextEnabled = false;
            buttonReply.Clicked += buttonReply_Clicked;
            buttonCancel.Clicked += buttonCancel_Clicked;
        }

        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            PanelContainer.Instance.Close(this);
        }

        private void buttonReply_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Sets the reply recipient before opening, so the embedded sender form shows this
            // mail's sender id.
            _replySenderView.To = Mail.FromCharacterId;
            PanelContainer.Instance.Open(_replySenderView);
        }

        private void Refresh()
        {
            // Reply is offered only when the mail has a sender character and is addressed to the
            // current character. A mail to another of the user's characters hides it. The content
            // area is 30 shorter when the button shows (300 against 270).
            if (string.IsNullOrEmpty(Mail.FromCharacterId) || Mail.To != UserDataManager.Character.Id)
            {
                buttonReply.Visibility = Visibility.Hidden;
                divContent.Height = Screen.Height - 270;
            }
            else
            {
                buttonReply.Visibility = Visibility.Visible;
                divContent.Height = Screen.Height - 300;
            }

            divData.Text = Mail.ReceiveDate.ToString();
            spanFrom.Text = Mail.From;
            divContent.Text = Mail.Content;

            // An empty To means the mail is addressed to the user rather than a character, and a
            // fixed label is shown instead of a name.
            if (string.IsNullOrEmpty(Mail.To))
            {
                spnTo.Text = "ユーザー";
            }
            else
            {
                // Looks only among the user's own characters; an id with no match leaves the
                // recipient blank.
                var character = UserDataManager.User.Characters.Where(p => p.Id == Mail.To).FirstOrDefault();
                if (character != null)
                {
                    spnTo.Text = character.Name;
                }
                else
                {
                    spnTo.Text = "";
                }
            }

            // Calls Read only for unread mail, so opening the same mail again does not repeat it.
            if (!Mail.IsRead)
            {
                Mail.Read();
            }
        }

        private void InitializeComponent()
        {
            container = FindElement("container");
            divHeader = FindElement("divHeader");
            buttonCancel = FindElement("buttonCancel");
            divData = FindElement("divData");
            spanFrom = FindElement("spanFrom");
            spnTo = FindElement("spnTo");
            divContent = FindElement("divContent");
            buttonReply = FindElement("buttonReply");
        }
    }
}

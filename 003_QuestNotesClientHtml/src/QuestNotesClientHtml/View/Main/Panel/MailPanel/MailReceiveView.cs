/*
 * Inbox tab, bound to a MailReaderViewModel that supplies the list. Selecting a row loads the mail
 * into one shared MailReadView and opens it. The protect and delete buttons flag the list's
 * selected mail with IsSelected and then call the view model's selected-mail operations. Show and
 * CloseReadView let other views open or close the read panel from outside, and MailView uses
 * CloseReadView when it switches tabs.
 */
using QuestNotesCommon;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel.Board;
using QuestNotesCommon.ViewModel.Mail;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.MailPanel
{
    public class MailReceiveView : HtmlControlBase
    {
        /// <summary>
        /// A single read panel reused for every mail; assigning its Mail refreshes its contents.
        /// </summary>
        private MailReadView _readView;
        private MailReaderViewModel _viewModel;

        private HtmlElement listContainer;
        private ListView listView;
        private HtmlElement buttonPreserve;
        private HtmlElement buttonDelete;

        public MailReceiveView()
        {
            InitializeComponent();
            _viewModel = new MailReaderViewModel();
            _readView = new MailReadView();
            listView.SelectionChanged += listView_SelectionChanged;
            DataContext = _viewModel;
            buttonDelete.Clicked += buttonDelete_Clicked;
            buttonPreserve.Clicked += buttonPreserve_Clicked;
        }

        private void buttonPreserve_Clicked(object sender, HtmlElementEventArgs e)
        {
            // With no row selected, a message is logged and nothing changes.
            var mail = listView.SelectedItem as Mail;
            if (mail == null)
            {
                UserDataManager.MainView.LogView.AddMessage("メールを選択してください");
                return;
            }

            // The view-model call is made while the mail is flagged IsSelected, and the flag is
            // cleared again afterwards. A protected mail is unprotected and any other mail is
            // protected.
            mail.IsSelected = true;
            if (mail.IsProtected)
            {
                _viewModel.UnprotectSelectedMail();
            }
            else
            {
                _viewModel.ProtectSelectedMail();
            }
            // Flips the local flag to match the action just requested; for example, an unprotected
            // mail becomes protected.
            mail.IsProtected = !mail.IsProtected;
            mail.IsSelected = false;
        }

        private void listView_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            var mail = listView.SelectedItem as Mail;
            // A cleared selection raises the event with no item and is ignored.
            if (mail == null)
            {
                return;
            }

            // Assigning Mail refreshes the shared read view and marks the mail read before the
            // panel opens.
            _readView.Mail = mail;
            PanelContainer.Instance.Open(_readView);
        }

        public void Show(Mail mail)
        {
            _readView.Mail = mail;
            // Uses PanelContainer.Replace rather than Open, unlike the selection handler.
            PanelContainer.Instance.Replace(_readView);
        }

        private void buttonDelete_Clicked(object sender, HtmlElementEventArgs e)
        {
            var mail = listView.SelectedItem as Mail;
            if (mail == null)
            {
                UserDataManager.MainView.LogView.AddMessage("メールを選択してください");
                return;
            }

            // Flags the list's selected mail before asking the view model to delete selected
            // mails.
            mail.IsSelected = true;
            _viewModel.DeleteSelctedMail();
        }

        public void CloseReadView()
        {
            PanelContainer.Instance.Close(_readView);
        }

        private void InitializeComponent()
        {
            listContainer = FindElement("listContainer");
            listView = FindElement<ListView>("listView");
            buttonPreserve = FindElement("buttonPreserve");
            buttonDelete = FindElement("buttonDelete");
        }
    }
}

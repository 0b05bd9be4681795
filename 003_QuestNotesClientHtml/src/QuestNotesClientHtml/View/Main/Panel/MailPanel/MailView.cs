/*
 * Mail panel with two tabs, the inbox first and the compose form second. Choosing the compose tab
 * closes any open read panel and clears the compose form. The inbox view is exposed so other code
 * can call its Show and CloseReadView.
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
    public class MailView : HtmlControlBase
    {
        private MailReceiveView _mailReceiveView;
        /// <summary>
        /// The compose form shown on the second tab.
        /// </summary>
        private MailSenderView _mailSenderViewl;

        public MailReceiveView MailReceiveView
        {
            get
            {
                return _mailReceiveView;
            }
        }

        private TabControl tabControl;

        public MailView()
        {
            InitializeComponent();
            _mailSenderViewl = new MailSenderView();
            _mailReceiveView = new MailReceiveView();

            tabControl.AddTab(_mailReceiveView, "受信");
            tabControl.AddTab(_mailSenderViewl, "送信");

            tabControl.SelectionChanged += tabControl_SelectionChanged;
        }

        private void tabControl_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            // Only the compose tab triggers the reset; going back to the inbox changes nothing.
            if (tabControl.SelectedItem == _mailSenderViewl)
            {
                _mailReceiveView.CloseReadView();
                _mailSenderViewl.ClearInput();
            }
        }

        private void InitializeComponent()
        {
            tabControl = FindControl<TabControl>("tabControl");
        }
    }
}

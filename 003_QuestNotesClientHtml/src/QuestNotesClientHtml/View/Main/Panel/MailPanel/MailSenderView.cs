/*
 * Mail compose form with a recipient id, an optional attached item and text content. The recipient
 * is typed in or picked from friends, and the item is picked from the character's own items. Only
 * one picker panel is kept in _selectorView, and each picker button closes the previous one before
 * opening its own. Send passes the inputs to MailSenderViewModel. When that finishes, it removes
 * the attached item from the character's items, shows a notice and clears the form. Pressing Enter
 * in the content box sends; Enter in the recipient box only leaves the field.
 */
using System;
using System.Collections.Generic;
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
using QuestNotesClientHtml.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.Dependency;

namespace QuestNotesClientHtml.View.Main.Panel.MailPanel
{
    public class MailSenderView : HtmlControlBase, ITemporaryPanel
    {
        /// <summary>
        /// The picker panel opened last, for characters or for items; it is replaced on each picker
        /// click.
        /// </summary>
        private SelectorViewBase _selectorView;
        private MailSenderViewModel _viewModel;
        /// <summary>
        /// Null when nothing is attached; the picker's cancel option, a finished send and
        /// ClearInput all reset it.
        /// </summary>
        private CharacterItem _attachmentItem;

        public string To
        {
            get
            {
                return inputTo.Value;
            }
            set
            {
                inputTo.Value = value;
            }
        }
        /// <summary>
        /// Enables or disables the text box and the picker button together, so the recipient can't
        /// be changed either way.
        /// </summary>
        public bool IsToEditable
        {
            get
            {
                return inputTo.IsEnabled;
            }
            set
            {
                inputTo.IsEnabled = value;
                buttonTo.IsEnabled = value;
            }
        }

        private HtmlElement container;
        private TextBox inputTo;
        private HtmlElement buttonTo;
        private Image icon;
        private HtmlElement divItemName;
        private HtmlElement buttonEditPresent;
        private TextBox textAreaContent;
        private HtmlElement buttonSend;

        public MailSenderView()
        {
            InitializeComponent();
            _viewModel = new MailSenderViewModel();
            buttonSend.Clicked += buttonSend_Clicked;
            buttonEditPresent.Clicked += buttonEditPresent_Clicked;
            buttonTo.Clicked += buttonTo_Clicked;
            textAreaContent.KeyUp += textAreaContent_KeyUp;
            inputTo.KeyUp += inputTo_KeyUp;
        }

        private void inputTo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                // Enter here only blurs the box and does not send.
                inputTo.Blur();
            }
        }

        private void textAreaContent_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                // Send runs as a continuation of the DelayBlur task rather than directly in the
                // key handler.
                textAreaContent.DelayBlur().ContinueWith(_ => Send());
            }
        }

        private void buttonTo_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Closing the earlier picker keeps at most one open; the field still refers to it
            // until it is replaced below.
            if (_selectorView != null)
            {
                PanelContainer.Instance.Close(_selectorView);
            }

            // Lists confirmed friends who are player characters, as
            // FriendCharacterSelectorViewModel builds them.
            var viewModel = new FriendCharacterSelectorViewModel();

            var selectorView = new SelectorPanel.CharacterSelectorView();
            selectorView.ViewModel = viewModel;
            selectorView.ViewModel.IsSelectButtonVisible = true;
            selectorView.ViewModel.SelectButtonText = "選択";
            selectorView.ItemSelected += selectorView_ItemSelected;

            _selectorView = selectorView;
            PanelContainer.Instance.Open(_selectorView);
        }

        void selectorView_ItemSelected(object sender, EventArgs<QuestNotesCommon.Model.Entity.Character> e)
        {
            // An empty selection is ignored and the picker stays open.
            if (e.Value == null)
            {
                return;
            }

            // The recipient box receives the character's id, not its name.
            inputTo.Value = e.Value.Id;
            PanelContainer.Instance.Close(_selectorView);
        }

        private void buttonEditPresent_Clicked(object sender, HtmlElementEventArgs e)
        {
            if (_selectorView != null)
            {
                PanelContainer.Instance.Close(_selectorView);
            }

            // Item picker over the character's own items, with an extra option button that removes
            // the attachment. The CharacterItem overload of selectorView_ItemSelected handles its
            // selections, chosen by the event's argument type.
            var viewModel = new OwnItemSelectorViewModel();
            var selectorView = new ItemSelectorView();
            selectorView.ViewModel = viewModel;
            selectorView.ItemSelected += selectorView_ItemSelected;
            selectorView.OptionSelected += selectorView_OptionSelected;
            selectorView.ViewModel.IsOptionButtonVisible = true;
            selectorView.ViewModel.OptionButtonText = "取り消し";

            _selectorView = selectorView;
            PanelContainer.Instance.Open(_selectorView);
        }

        private void selectorView_OptionSelected(object sender, System.EventArgs e)
        {
            // Removes any attachment and clears its icon and name, then closes the picker.
            _attachmentItem = null;
            icon.Source = "";
            divItemName.Text = "";

            PanelContainer.Instance.Close(_selectorView);
        }
        void selectorView_ItemSelected(object sender, QuestNotesCommon.Extend.EventArgs<CharacterItem> e)
        {
            // Items the view model refuses as attachments are ignored and the picker stays open.
            if (!_viewModel.CanSendAttachment(e.Value))
            {
                return;
            }

            // Stores the item and shows its thumbnail and name.
            _attachmentItem = e.Value;
            icon.Source = _attachmentItem.ThumbnailImageUri.ToUrlString();
            divItemName.Text = _attachmentItem.ActualName;
            PanelContainer.Instance.Close(_selectorView);
        }

        private void buttonSend_Clicked(object sender, HtmlElementEventArgs e)
        {
            Send();
        }

        private void Send()
        {
            // The continuation reads _attachmentItem when the send finishes, so it must still hold
            // the sent item at that point.
            _viewModel.SendMail(inputTo.Value, textAreaContent.Value, _attachmentItem)
                                .ContinueWithIfOnDispatcher(p =>
                                    {
                                        if (_attachmentItem != null)
                                        {
                                            // Drops the sent item from the current character's
                                            // items, so it no longer shows as owned; this must
                                            // come before ClearInput nulls the field.
                                            UserDataManager.Character.CharacterBase.CharacterItem.Remove(_attachmentItem);
                                        }

                                        // The notice task is not awaited, so the form is cleared
                                        // right after the notice is shown.
                                        DependencyUtility.Current.ShowModalNotifyTaskAsync("メールを送信しました。", NotifyWindowButton.OK, NotifyWindowType.Information);

                                        ClearInput();
                                    });
        }

        /// <summary>
        /// Public so MailView can reset the form when the send tab is chosen.
        /// </summary>
        public void ClearInput()
        {
            _attachmentItem = null;
            inputTo.Value = "";
            textAreaContent.Value = "";
            icon.Source = "";
            divItemName.Text = "";
        }

        private void InitializeComponent()
        {
            container = FindElement("container");
            inputTo = FindElement<TextBox>("inputTo");
            buttonTo = FindElement("buttonTo");
            icon = FindElement<Image>("icon");
            divItemName = FindElement("divItemName");
            buttonEditPresent = FindElement("buttonEditPresent");
            textAreaContent = FindElement<TextBox>("textAreaContent");
            buttonSend = FindElement("buttonSend");
        }
    }
}

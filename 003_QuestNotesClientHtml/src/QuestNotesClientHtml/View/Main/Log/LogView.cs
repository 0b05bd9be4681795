/*
 * Shows a log pane with a list of conversations. Item 0 is the general log, and each later item is
 * a one-to-one talk with a character. Selecting an item switches between the general log text view
 * and a conversation view that is refilled from UserDataManager.TalkHistory. Typed text is
 * mirrored through LogViewModel_PropertyChanged into the view model that will send it, and Send
 * dispatches it either as a talk message or as a general chat message. GetTalkViews hands out the
 * live conversation view for the selected character, plus lightweight VirtualTalkView wrappers for
 * the other talk items that only record the latest message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;

using QuestNotesCommon;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Command.ScriptCommand;
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Interface;

namespace QuestNotesClientHtml.View.Main.Log
{
    public class LogView : HtmlControlBase, ILogView
    {
        public override bool IsStretch{get{return true;}}
        /// <summary>
        /// Starts true in the constructor; the IsChatEnabled setter changes it and refreshes the
        /// input box at the same time.
        /// </summary>
        private bool _isChatEnabled;
        private HtmlElement targetList;
        private Button buttonDelete;
        private HtmlElement listContainer;
        private ListView listView;
        private HtmlElement container;
        private Image imgFace;
        private HtmlElement divCommand;
        private TextBox inputTarget;
        private HtmlElement buttonTarget;
        private HtmlElement divMessage;
        private TextBox inputText;
        private Image imgStamp;
        private Image imgSend;
        private HtmlElement divConversation;
        private ConversationView conversationView;
        private HtmlElement divLog;
        private LogTextView logTextView;
        private HtmlElement buttonToggleList;
        private Image imgTarget;

        /// <summary>
        /// Both properties read the same DataContext, and ViewModel casts it to
        /// ListableLogViewModel, so both return null if a view model of another type is ever
        /// assigned.
        /// </summary>
        public ListableLogViewModel ListableViewModel { get { return this.ViewModel as ListableLogViewModel; } }
        public LogViewModel ViewModel
        {
            get { return this.DataContext as ListableLogViewModel; }
            private set { this.DataContext = (PhoneGapSharpCore.StructuralObjectBase)value; }
        }

        /// <summary>
        /// Set to the selected talk item while a character conversation is selected, and reset to
        /// null when item 0, the general log, is selected.
        /// </summary>
        public LogViewModel TalkViewModel { get; private set; }

        public LogView()
        {
            this._isChatEnabled = true;
            InitializeComponent();

            this.imgSend.Clicked += this.buttonSend_Clicked;
            // Stamp picker: the chosen stamp id is sent straight away as a stamp message from the
            // selected item.
            this.imgStamp.Clicked += (sender, e) =>
            {
                var view = new IconSelectorView(true);
                view.Selected += (s, e2) =>
                {
                    this.ListableViewModel.SelectedLogItem.SendStampMessage(e2.Value);
                };
                view.ShowAtCursorLocation();
            };
            // Face picker: stores the chosen face id on the selected item and recomputes the
            // displayed face URL for the current character.
            this.imgFace.Clicked += (sender, e) =>
            {
                var view = new IconSelectorView(false);
                view.Selected += (s, e2) =>
                {
                    this.ListableViewModel.SelectedLogItem.FaceId = e2.Value;
                    this.ListableViewModel.FaceUrl = CharacterUtility.GetFaceImage(UserDataManager.Character, e2.Value);
                };
                view.ShowAtCursorLocation();
            };

            this.buttonTarget.Clicked += this.buttonTarget_Clicked;
            this.buttonToggleList.Clicked += this.ButtonToggleList_Clicked;
            this.inputText.KeyUp += this.inputText_KeyUp;
            this.inputTarget.KeyUp += this.inputTarget_KeyUp;
            this.listView.SelectionChanged += this.ListView_SelectionChanged;
            this.buttonDelete.Clicked += this.ButtonDelete_Clicked;
            this.Loaded += this.LogView_Loaded;

            this.ViewModel = new ListableLogViewModel(BroadcastType.All);
            this.ViewModel.PropertyChanged += this.LogViewModel_PropertyChanged;
            // The general log panel starts hidden; LogView_Loaded then selects item 0, which shows
            // it.
            this.divLog.Visibility = Visibility.Hidden;
        }

        private void LogView_Loaded(object sender, EventArgs e)
        {
            this.Select(0);
        }

        /// <summary>
        /// Deletes the selected conversation. It removes the first history entry for that
        /// character, if any, then the list item, and moves the selection one row up. For example,
        /// deleting index 3 leaves index 2 selected.
        /// </summary>
        private void ButtonDelete_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The index is captured before the item is removed, because removal shifts the later
            // items.
            var i = this.listView.SelectedIndex;
            var talkLog = UserDataManager.TalkHistory.Logs
                .Where(p => p.CharacterId == this.ListableViewModel.SelectedLogItem.CharacterBase.Id)
                .FirstOrDefault();
            if (talkLog != null)
            {
                UserDataManager.TalkHistory.Remove(talkLog);
            }
            this.ListableViewModel.Items.RemoveAt(i);
            this.Select(i - 1);
        }

        private void ListView_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            var index = this.listView.SelectedIndex;
            this.Select(index);
        }

        /// <summary>
        /// Central selection routine. It marks the item as selected, clears its preview text and
        /// swaps panels. Index 0 shows the general log. Any other index shows the conversation
        /// view, clears its old messages and replays that character's stored history into it in
        /// stored order.
        /// </summary>
        private void Select(int index)
        {
            var logItem = this.ListableViewModel.Items[index];
            this.ListableViewModel.SelectedLogItem = logItem;
            this.ListableViewModel.SelectedLogItem.LastMessage = "";

            if (index == 0)
            {
                this.TalkViewModel = null;
                this.divLog.Visibility = Visibility.Visible;
                this.divConversation.Visibility = Visibility.Hidden;
            }
            else
            {
                this.TalkViewModel = logItem;

                this.divLog.Visibility = Visibility.Hidden;
                this.divConversation.Visibility = Visibility.Visible;

                this.conversationView.ClearMessages();

                // Only the first history entry matching the character id is replayed; if none
                // exists, the conversation view stays empty.
                var talkLog = UserDataManager.TalkHistory.Logs
                    .Where(p => p.CharacterId == logItem.CharacterBase.Id)
                    .FirstOrDefault();
                if (talkLog != null)
                {
                    foreach (var log in talkLog.Logs)
                    {
                        this.conversationView.AddMessage(log.Character, log.Fragments, log.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Brings up the talk with a character. It creates a list item when none exists and the id
        /// is known to CharacterContainer; an unknown id changes nothing. For an existing item only
        /// listView.Select is called, while a new item also gets this.Select called directly.
        /// </summary>
        public void ShowCharacterTalkView(string characterId)
        {
            var existItem = this.ListableViewModel.Items
                .Where(p => p.CharacterBase.Id == characterId)
                .FirstOrDefault();
            if (existItem != null)
            {
                var index = this.ListableViewModel.Items.IndexOf(existItem);
                this.listView.Select(index);
            }
            else
            {
                var character = DataContainerManager.CharacterContainer.Get(characterId);
                if (character != null)
                {
                    var newItem = new TalkLogItem(character.CharacterBase.Id);
                    newItem.CharacterBase = character.CharacterBase;
                    newItem.LastMessage = "";
                    this.ListableViewModel.Items.Add(newItem);
                    var index = this.ListableViewModel.Items.IndexOf(newItem);
                    this.listView.Select(index);
                    this.Select(index);
                }
            }
        }

        /// <summary>
        /// Adds a talk item for a character that has none yet, with the incoming content as its
        /// preview text. If an item already exists, this method leaves it unchanged.
        /// </summary>
        public void OnMessageReceived(Character character, string content)
        {
            var logItem = this.ListableViewModel.Items
                .Where(p => p.CharacterBase.Id == character.Id)
                .FirstOrDefault();
            if (logItem == null)
            {
                var newItem = new TalkLogItem(character.CharacterBase.Id);
                // The new item copies the face id of item 0, the general log entry.
                newItem.FaceId = this.ListableViewModel.Items[0].FaceId;
                newItem.CharacterBase = character.CharacterBase;
                newItem.LastMessage = content;
                this.ListableViewModel.Items.Add(newItem);
            }
        }

        private void ButtonToggleList_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.ListableViewModel.IsOpenedList = !this.ListableViewModel.IsOpenedList;
        }

        /// <summary>
        /// Enter only removes focus from the target box; it sends nothing.
        /// </summary>
        private void inputTarget_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                this.inputTarget.Blur();
            }
        }

        private void inputText_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                // Sending waits for DelayBlur to finish and then runs on the dispatcher;
                // afterwards focus goes back to the text box so typing can continue.
                this.inputText.DelayBlur().ContinueWithOnDispatcher(p =>
                {
                    this.Send();
                    this.inputText.Focus();
                });
            }
        }
        /// <summary>
        /// Mirrors CurrentText into the view model that will send it: the selected talk item when a
        /// character is selected, otherwise the general ViewModel. A typing notice goes out only
        /// when the text crosses between empty and non-empty. For example, "" to "a" gives true
        /// versus false, so SendWriteingMessage(false) is sent, while "a" to "ab" sends nothing.
        /// </summary>
        private void LogViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.IsPropertyOf(Capitalize.With("CurrentText")))
            {
                if (this.ListableViewModel.IsCharacterSelected)
                {
                    var isChangeEmpty = string.IsNullOrEmpty(this.TalkViewModel.Text);
                    this.TalkViewModel.Text = this.ListableViewModel.CurrentText;
                    var isChangeNotEmpty = string.IsNullOrEmpty(this.TalkViewModel.Text);
                    if (isChangeEmpty != isChangeNotEmpty)
                    {
                        this.TalkViewModel.SendWriteingMessage(string.IsNullOrEmpty(this.TalkViewModel.Text));
                    }
                }
                else
                {
                    var isChangeEmpty = string.IsNullOrEmpty(this.ViewModel.Text);
                    this.ViewModel.Text = this.ListableViewModel.CurrentText;
                    var isChangeNotEmpty = string.IsNullOrEmpty(this.ViewModel.Text);
                    if (isChangeEmpty != isChangeNotEmpty)
                    {
                        this.ViewModel.SendWriteingMessage(string.IsNullOrEmpty(this.ViewModel.Text));
                    }
                }
            }
            // A target change re-evaluates whether the text box may be used.
            if (e.IsPropertyOf(Capitalize.With("Target")))
            {
                this.ChangeTextBoxEnable();
            }
        }

        private void buttonTarget_Clicked(object sender, HtmlElementEventArgs e)
        {
            var view = new LogViewMenu(this.ViewModel);
            view.Selected += (s, e2) =>
            {
                // The menu reports an index into TargetList, which is turned into the target value
                // here.
                this.ViewModel.Target = this.ViewModel.TargetList[e2.Value];
            };
            view.ShowAt(this.buttonTarget.GlobalId);
        }

        private void buttonSend_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Send();
        }

        /// <summary>
        /// Talk messages skip the chat-enabled check, take the target of the general view model and
        /// leave CurrentText as it is. General chat is blocked while chat is disabled, uses item
        /// 0's face id, and clears CurrentText after sending.
        /// </summary>
        private void Send()
        {
            if (this.ListableViewModel.IsCharacterSelected)
            {
                this.TalkViewModel.Target = this.ViewModel.Target;
                this.TalkViewModel.Text = this.ListableViewModel.CurrentText;
                this.TalkViewModel.SendMessage();
                return;
            }

            if (this._isChatEnabled == false)
            {
                return;
            }

            this.ViewModel.FaceId = this.ListableViewModel.Items[0].FaceId;
            this.ViewModel.Text = this.ListableViewModel.CurrentText;
            this.ViewModel.SendMessage();
            this.ListableViewModel.CurrentText = "";
        }

        /// <summary>
        /// Appends a system line to the general log and resets LastDefaultMessageLog to null. When
        /// the selected item has a character id, the text also becomes item 0's preview.
        /// </summary>
        public void AddMessage(string content, IDetailData detailData = null)
        {
            this.ViewModel.LastDefaultMessageLog = null;
            this.logTextView.AddSystemLog(content, detailData);
            if (string.IsNullOrEmpty(this.ListableViewModel.SelectedLogItem.CharacterBase.Id) == false)
            {
                this.ListableViewModel.Items[0].LastMessage = content;
            }
        }
        /// <summary>
        /// The fragments are built before LastDefaultMessageLog is replaced with this log, so the
        /// view model still sees the previous value while building. The addHistory argument is not
        /// read here.
        /// </summary>
        public void AddMessageLog(MessageLog log, bool addHistory)
        {
            var fragments = this.ViewModel.CreateDefaultLogFramgmentsWithLastMessage(log);
            this.ViewModel.LastDefaultMessageLog = log;
            this.logTextView.AddMessage(fragments, log.Type);
            if (string.IsNullOrEmpty(this.ListableViewModel.SelectedLogItem.CharacterBase.Id) == false)
            {
                this.ListableViewModel.Items[0].LastMessage = log.Fragments.ToString();
            }
        }
        public void Save()
        {
        }
        /// <summary>
        /// The getter is private, so callers can only set the flag; each set immediately updates
        /// the text box's enabled state and notice text.
        /// </summary>
        public bool IsChatEnabled
        {
            private get { return this._isChatEnabled; }
            set
            {
                this._isChatEnabled = value;
                this.ChangeTextBoxEnable();
            }
        }
        /// <summary>
        /// Returns the selected item's character id; assignments are ignored.
        /// </summary>
        public string CharacterId
        {
            get { return this.ListableViewModel.SelectedLogItem.CharacterBase.Id; }
            set { }
        }
        /// <summary>
        /// Decides whether the input box can be used. If the selected script command is a public
        /// chat command or no target is set, the box follows IsChatEnabled: the text becomes the
        /// disabled-chat notice while chat is off and is cleared otherwise. In all other cases the
        /// box is enabled, and the notice is removed if it is still showing; other text is left
        /// alone.
        /// </summary>
        private void ChangeTextBoxEnable()
        {
            if (this.ViewModel.GetSelectedScriptCommand() is IPublicChatScriptCommand || string.IsNullOrEmpty(this.ViewModel.Target))
            {
                if (this._isChatEnabled == false)
                {
                    this.ViewModel.Text = "現在チャットが禁止されています";
                }
                else
                {
                    this.ViewModel.Text = "";
                }
                this.inputText.IsEnabled = this._isChatEnabled;
            }
            else
            {
                if (this.ViewModel.Text == "現在チャットが禁止されています")
                {
                    this.ViewModel.Text = "";
                }
                this.inputText.IsEnabled = true;
            }
        }

        private void InitializeComponent()
        {
            this.targetList = this.FindElement("targetList");
            this.buttonDelete = this.FindElement<PhoneGapSharpCore.Document.Elements.Button>("buttonDelete");
            this.listContainer= this.FindElement("listContainer");
            this.listView = this.FindElement<PhoneGapSharpCore.Document.Elements.ListView>("listView");
            this.container= this.FindElement("container");
            this.imgFace = this.FindElement<PhoneGapSharpCore.Document.Elements.Image>("imgFace");
            this.divCommand= this.FindElement("divCommand");
            this.inputTarget = this.FindElement<PhoneGapSharpCore.Document.Elements.TextBox>("inputTarget");
            this.buttonTarget= this.FindElement("buttonTarget");
            this.divMessage= this.FindElement("divMessage");
            this.inputText = this.FindElement<PhoneGapSharpCore.Document.Elements.TextBox>("inputText");
            this.imgStamp = this.FindElement<PhoneGapSharpCore.Document.Elements.Image>("imgStamp");
            this.imgSend = this.FindElement<PhoneGapSharpCore.Document.Elements.Image>("imgSend");
            this.divConversation= this.FindElement("divConversation");
            this.conversationView = this.FindControl<ConversationView>("conversationView");
            this.divLog= this.FindElement("divLog");
            this.logTextView = this.FindControl<LogTextView>("logTextView");
            this.buttonToggleList = this.FindElement("buttonToggleList");
            this.imgTarget = this.FindElement<PhoneGapSharpCore.Document.Elements.Image>("imgTarget");
        }

        /// <summary>
        /// Collects the views that should receive talk messages. The real conversation view is
        /// included for the selected character and is first pointed at that character and item.
        /// Every other talk item gets a VirtualTalkView.
        /// </summary>
        public IList<ITalkView> GetTalkViews()
        {
            var talkViews = new List<ITalkView>();
            if (string.IsNullOrEmpty(this.ListableViewModel.SelectedLogItem.CharacterBase.Id) == false)
            {
                talkViews.Add(this.conversationView);
                this.conversationView.CharacterId = this.ListableViewModel.SelectedLogItem.CharacterBase.Id;
                this.conversationView.UpdateViewModel(this.ListableViewModel.SelectedLogItem);
            }

            // Skip(1) leaves out item 0, the general log entry.
            foreach (var item in this.ListableViewModel.Items.Skip(1))
            {
                if (this.ListableViewModel.SelectedLogItem.CharacterBase.Id != item.CharacterBase.Id)
                {
                    talkViews.Add(new VirtualTalkView(item));
                }
            }
            return talkViews;
        }
        /// <summary>
        /// Off-screen talk target: instead of rendering messages, it only updates the item's
        /// LastMessage preview, and Save does nothing.
        /// </summary>
        private class VirtualTalkView : ITalkView, ILogView
        {
            TalkLogItem _logItem;
            public VirtualTalkView(TalkLogItem logItem)
            {
                this._logItem = logItem;
                this.ViewModel = logItem;
                this.CharacterId = logItem.CharacterBase.Id;
            }
            public string CharacterId { get; set; }
            public LogViewModel ViewModel { get; private set; }
            public void AddMessage(string content, IDetailData detailData = null)
            {
                this._logItem.LastMessage = content;
            }
            public void AddMessageLog(MessageLog log, bool addHistory) 
            {
                this._logItem.LastMessage = log.Fragments.ToString();
            }
            public void Save()
            {
            }
        }
    }
}

/*
 * Shows a message dialog whose text can span several pages. At Loading, a MessageSplitter is built
 * from MessageContent; the first chunk is drawn at Loaded. Each button press then shows the next
 * chunk, or raises DialogClosed with that button's result once none is left. The layout is also
 * fixed at Loading from NotifyWindowButton and NotifyWindowType, so those properties must be set
 * before the view loads. The ShowModalDialogTaskAsync helpers host the view in a Popup and close
 * it with the DialogClosed value.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Threading.Tasks;
using QuestNotesClientHtml.Utility;

namespace QuestNotesClientHtml.View
{
    public class DialogView : HtmlControlBase
    {
        #region Field
        private MessageSplitter _splitter;
        private Image imageIcon;
        private Image imageThumbnail;
        private HtmlElement contentText;
        private HtmlElement divTwoGrid;
        private HtmlElement divButtonOK;
        private HtmlElement buttonOK;
        private HtmlElement buttonCancel;
        private HtmlElement divThreeGrid;
        private HtmlElement divButtonYes;
        private HtmlElement buttonYes;
        private HtmlElement divButtonNo;
        private HtmlElement buttonNo;
        private HtmlElement buttonCancel2;
        #endregion

        #region Property
        public string MessageContent { get; set; }
        public string Thumbnail { get; set; }
        public NotifyWindowButton NotifyWindowButton { get; set; }
        public NotifyWindowType NotifyWindowType { get; set; }
        #endregion

        #region Event
        /// <summary>
        /// Value is true for OK and Yes, false for No and null for the three-button Cancel. The
        /// two-button Cancel gives true in Ok mode and false in OkCancel mode.
        /// </summary>
        public event EventHandler<EventArgs<bool?>> DialogClosed;
        protected virtual void OnDialogClosed(EventArgs<bool?> e) {
            if (DialogClosed != null)
                DialogClosed(this, e);
        }
        #endregion

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public DialogView()
        {
            InitializeComponent();
            // The width is 60% of the screen; a 1000-pixel-wide screen gives 600, turned into
            // pixel text.
            InjectionDictionary.Add("width", (PhoneGapSharpCore.Screen.Width * 0.60).ToPixelText());
            buttonOK.Clicked += buttonOK_Clicked;
            buttonCancel.Clicked += buttonCancel_Clicked;

            buttonYes.Clicked += buttonOK_Clicked;
            buttonNo.Clicked += buttonNo_Clicked;
            buttonCancel2.Clicked += buttonCancel2_Clicked;

            Loading += DialogView_Loading;
            Loaded += DialogView_Loaded;
        }

        private void buttonCancel2_Clicked(object sender, HtmlElementEventArgs e) {
            GoNext(null);
        }

        private void buttonNo_Clicked(object sender, HtmlElementEventArgs e) {
            GoNext(false);
        }

        private void DialogView_Loading(object sender, EventArgs e) {
            _splitter = new MessageSplitter(MessageContent);
            // YesNoCancel hides the two-button grid. Any other mode hides the three-button grid
            // and labels the remaining button Cancel for OkCancel; every other mode also hides
            // divButtonOK and labels it OK.
            if (NotifyWindowButton == NotifyWindowButton.YesNoCancel) {
                divTwoGrid.Visibility = Visibility.Hide;
            }
            else {
                divThreeGrid.Visibility = Visibility.Hide;
                if (NotifyWindowButton == NotifyWindowButton.OkCancel)
                    InjectionDictionary.Add("buttonText", "キャンセル");
                else {
                    divButtonOK.Visibility = Visibility.Hide;
                    InjectionDictionary.Add("buttonText", "OK");
                }
            }

            // User dialogs show the Thumbnail image; other types hide it and inject the type name
            // as "icon".
            if (NotifyWindowType == NotifyWindowType.User) {
                imageIcon.Visibility = Visibility.Hide;
                imageThumbnail.Source = Thumbnail;
            }
            else {
                imageThumbnail.Visibility = Visibility.Hide;
                InjectionDictionary.Add("icon", NotifyWindowType.ToString());
            }
        }

        /// <summary>
        /// モードレスダイアログを表示します。
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        /// <param name="button">表示ボタン種類</param>
        /// <param name="type">アイコン種類</param>
        /// <param name="character">任意のユーザ画像となるキャラクタ</param>
        public static Task<bool?> ShowModalDialogTaskAsync(
            string message,
            NotifyWindowButton button = NotifyWindowButton.Ok,
            NotifyWindowType type = NotifyWindowType.Information,
            Character character = null,
            Func<object, EventArgs, bool?> func = null)
        {
            var view = new DialogView()
            {
                MessageContent = message,
                NotifyWindowButton = button,
                NotifyWindowType = type
            };
            var popup = new Popup();
            popup.Title = type.ToString();
            popup.Add(view);
            // DialogClosed fires only after the last chunk, so the popup stays open while pages
            // remain.
            view.DialogClosed += (s, e) => {
                popup.Close(e.Value);
            };
            return popup.ShowTaskAsync();
        }

        /// <summary>
        /// モードレスダイアログを表示します。
        /// </summary>
        public Task<bool?> ShowModalDialogTaskAsync()
        {
            var popup = new Popup();
            popup.Title = NotifyWindowType.ToString();
            popup.Add(this);
            // Uses this instance as configured, so its properties must be set before calling.
            this.DialogClosed += (s, e) => {
                popup.Close(e.Value);
            };
            return popup.ShowTaskAsync();
        }

        private void DialogView_Loaded(object sender, EventArgs e)
        {
            contentText.Html = GetContent();
        }

        private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            // In Ok mode this is the lone OK button (true); in OkCancel mode it is Cancel (false).
            GoNext(NotifyWindowButton == NotifyWindowButton.Ok);
        }

        private void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            GoNext(true);
        }

        /// <summary>
        /// A non-empty chunk replaces the text and keeps the dialog open. Any button advances the
        /// pages, and the button that meets the empty chunk sets the result. With three chunks,
        /// Loaded shows the first, presses one and two show the others, and press three closes.
        /// </summary>
        private void GoNext(bool? result)
        {
            var html = GetContent();
            if (string.IsNullOrEmpty(html)) {
                OnDialogClosed(new EventArgs<bool?>(result));
            }
            else {
                contentText.Html = html;
            }
        }

        private string GetContent() {
            // The splitter's flag is true only for XLarge dialogs; the chunk goes through
            // ReplaceNewLineEncoded before use as HTML.
            return HtmlUtility.ReplaceNewLineEncoded(_splitter.GetNextChunk(NotifyWindowType == NotifyWindowType.XLarge));
        }

        private void InitializeComponent()
        {
            imageIcon = this.FindElement<Image>("imageIcon");
            imageThumbnail = this.FindElement<Image>("imageThumbnail");
            contentText = this.FindElement("contentText");
            divTwoGrid = this.FindElement("divTwoGrid");
            divButtonOK = this.FindElement("divButtonOK");
            buttonOK = this.FindElement("buttonOK");
            buttonCancel = this.FindElement("buttonCancel");
            divThreeGrid = this.FindElement("divThreeGrid");
            divButtonYes = this.FindElement("divButtonYes");
            buttonYes = this.FindElement("buttonYes");
            divButtonNo = this.FindElement("divButtonNo");
            buttonNo = this.FindElement("buttonNo");
            buttonCancel2 = this.FindElement("buttonCancel2");
        }

    }
}

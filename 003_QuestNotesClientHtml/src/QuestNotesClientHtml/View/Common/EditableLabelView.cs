/*
 * A label that switches between a read-only text display and an inline text box. Edit hides
 * divLabel and shows editBox, remembering the shown text; CancelEdit restores it, and Commit takes
 * the text box value, raises EditComepleted and returns to display mode. Before edit mode starts,
 * subscribers to Editing receive a TaskCompletionSource and can hold back the switch. Password
 * input is masked as asterisks in the display. When Source is set, binding expressions are
 * injected at load time, and with a DataContext the display text is left for binding to update.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Extend;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Threading.Tasks;
using PhoneGapSharpCore.Extend;
namespace QuestNotesClientHtml.View.Common
{

    /// <summary>
    /// The member name is lowercased and injected as the type value at load time; for example,
    /// Email becomes email and Int becomes int.
    /// </summary>
    public enum InputType
    {
        Text=0,
        Password=1,
        Int=2,
        Float=3,
        Email=4,
        Tel=5,
        Number=6

    }
    /// <summary>
    /// 編集可能なラベルのコントロールを表します。
    /// </summary>
    public class EditableLabelView : HtmlControlBase
    {

        #region Field
        private bool _isEditable;

        private string _text;

        /// <summary>
        /// Display text captured when editing starts, restored by CancelEdit.
        /// </summary>
        private string _beforeText;

        private HtmlElement divLabel;
        private HtmlElement divText;
        private HtmlElement buttonEdit;
        private HtmlElement editBox;
        private TextBox textBox;
        private HtmlElement buttonCancel;
        private HtmlElement butonOK;
        




        #endregion

        #region Property

        /// <summary>
        /// コントロールが編集中かを返します。
        /// </summary>
        public bool IsEditing { get; set; }

        /// <summary>
        /// コントロールが編集可能かを返すか、設定します。
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                // Visibility changes only when the value actually differs; since _isEditable
                // starts as true, setting true first leaves buttonEdit untouched.
                if (value != _isEditable)
                {
                    if (value)
                    {
                        this.buttonEdit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.buttonEdit.Visibility = Visibility.Collapsed;
                    }
                    this._isEditable = value;
                }
            }
        }

        /// <summary>
        /// テキストボックスのタイプを返すか、設定します。
        /// </summary>
        public InputType InputType { get; set; }

        /// <summary>
        /// ラベルを返すか、設定します。
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 表示されているテキストを返すか、設定します。
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                this._text = value;
                // Before the control is attached to the root, only the field is stored; SetText
                // runs later from Loading or DataContextChanged.
                if (this.IsContainedByRoot())
                {
                    this.SetText();
                }
            }

        }

        void SetText()
        {

            // An empty or null Text leaves both the text box and the display as they were. In
            // password mode only the display is masked, and the text box value is not written.
            if (this.InputType != InputType.Password)
            {
                if (!string.IsNullOrEmpty(this.Text))
                {
                    this.textBox.Value = Text;
                    this.divText.Text = Text;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.Text))
                {
                    this.divText.Text = "********";
                }
            }
        }
        /// <summary>
        /// 他プロパティにバインドするための元となる式を返すか、設定します。
        /// </summary>
        public string Source { get; set; }

        #endregion

        #region Constructor

        public EditableLabelView()
        {
            _isEditable = true;
            this.InputType = View.Common.InputType.Text;
            this.InitializeComponent();
            // Text is assigned after InitializeComponent because its setter may call SetText,
            // which touches textBox and divText.
            this.Text = "";
            this.Label = "";
            this.butonOK.Clicked += butonOK_Clicked;
            this.buttonCancel.Clicked += buttonCancel_Clicked;
            this.buttonEdit.Clicked += buttonEdit_Clicked;
            this.textBox.KeyUp += textBox_KeyUp;
            this.Loading += EditableLabelView_Loading;
            // Starts in display mode with the edit box hidden.
            this.editBox.Visibility = Visibility.Collapsed;
            this.LostFocus += EditableLabelView_LostFocus;
            this.DataContextChanged += EditableLabelView_DataContextChanged;
            
        }

        void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                // Commit runs in the continuation of DelayBlur, after the text box has been
                // blurred.
                this.textBox.DelayBlur().ContinueWith((p) => 
                {
                    this.Commit();
                });
            }
        }

        void EditableLabelView_DataContextChanged(object sender, EventArgs e)
        {

            this.SetText();
        }

        

        void EditableLabelView_LostFocus(object sender, EventArgs e)
        {
            // Losing focus while editing discards the change, the same as pressing cancel.
            if (IsEditing)
            {
                this.CancelEdit();
            }
        }

        void EditableLabelView_Loading(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Source))
            {
                // For example, Source Name yields value:Name and text:Name; without a Source, both
                // keys get empty strings.
                this.InjectionDictionary["bindValue"] = string.Format("value:{0}", this.Source);
                this.InjectionDictionary["bindText"] = string.Format("text:{0}", this.Source);
            }
            else
            {

                this.InjectionDictionary["bindValue"] = "";
                this.InjectionDictionary["bindText"] = "";
            }
            this.InjectionDictionary["label"] = this.Label;
            this.InjectionDictionary["type"] = this.InputType.ToString().ToLower();
            // Without a DataContext the text is applied here; otherwise the DataContextChanged
            // handler applies it.
            if (this.DataContext == null)
            {
                this.SetText();
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// 編集が完了したときに発生するイベント
        /// </summary>
        public event EventHandler<EventArgs<string>> EditComepleted;
        protected virtual void OnEditComepleted(EventArgs<string> e)
        {
            if (EditComepleted != null)
            {
                EditComepleted(this, e);
            }
        }

        /// <summary>
        /// 編集モードに入る直前に発生するイベント
        /// </summary>
        public event EventHandler<EventArgs<TaskCompletionSource<bool>>> Editing;
        protected virtual Task<bool> OnEditing()
        {
            // Returns null when nobody subscribes, which buttonEdit_Clicked treats as permission
            // to edit at once. Otherwise a handler must complete the source for the returned task
            // to finish.
            if (Editing != null)
            {
                var source = new TaskCompletionSource<bool>();
                var arg = new EventArgs<TaskCompletionSource<bool>>(source);
                Editing(this, arg);
                return source.Task;
            }
            return null;
        }

        void buttonEdit_Clicked(object sender, HtmlElementEventArgs e)
        {
            var task = this.OnEditing();
            if (task != null)
            {
                task.ContinueWithIf((p) => 
                {
                    this.Edit();
                });
            }
            else
            {
                this.Edit();
            }
        }

        private void Edit()
        {
            this.IsEditing = true;
            // Captures the displayed text, which in password mode is the masked asterisks, not the
            // raw value.
            this._beforeText = this.divText.Text;
            this.divLabel.Visibility = Visibility.Collapsed;
            this.editBox.Visibility = Visibility.Visible;
            this.textBox.Focus();
        }

        void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.CancelEdit();
        }

        private void CancelEdit()
        {
            this.IsEditing = false;
            // Restores the display to what it showed when editing began; the text box itself keeps
            // whatever was typed.
            this.divText.Text = this._beforeText;
            this.divLabel.Visibility = Visibility.Visible;
            this.editBox.Visibility = Visibility.Collapsed;
        }

        void butonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Commit();
        }

        private void Commit()
        {
            var text=this.textBox.Value;
            //value:BybindしたときはとめてViewModelのプロパティを変更する。
            if (this.DataContext == null)
            {
                // With no DataContext the display is written directly, masking a non-empty
                // password; with a DataContext it is left for binding to update.
                this.divText.Text = (this.InputType == InputType.Password && !string.IsNullOrEmpty(text)) ? "********" : text;
            }
            // Writes the field rather than Text so that SetText does not run again with the new
            // value.
            this._text = text;
            //値を表示用フィールドに反映してイベントを呼ぶ。
            this.OnEditComepleted(new EventArgs<string>(text));

            this.divLabel.Visibility = Visibility.Visible;
            this.editBox.Visibility = Visibility.Collapsed;

            this.IsEditing = false;
        }
        #endregion


        private void InitializeComponent()
        {
            this.divLabel = this.FindElement("divLabel");
            this.divText = this.FindElement("divText");
            this.buttonEdit = this.FindElement("buttonEdit");
            this.editBox = this.FindElement("editBox");
            this.textBox = this.FindElement<TextBox>("textBox");
            this.buttonCancel = this.FindElement("buttonCancel");
            this.butonOK = this.FindElement("butonOK");
        }







    }
}

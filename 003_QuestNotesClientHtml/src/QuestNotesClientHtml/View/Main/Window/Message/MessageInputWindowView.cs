/*
 * Frameless message window that shows the input control matching the current message command's
 * input type and, once the user answers, closes itself and hands control back to the command
 * consumer. Refresh must run after MessageCommandConsumer is set; it adds a text input, a target
 * selector, an option list, or a text input together with an option list. Each answer handler
 * records or forwards the value, raises Input, closes the window and detaches itself from the
 * child control. It then either advances with GoNext or passes the chosen option to
 * InvokeSelection. GetInputValue returns the recorded value afterwards.
 */
using System;
using QuestNotesCommon.Command;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Window.Message
{
    public class MessageInputWindowView : WindowViewBase
    {
        /// <summary>
        /// Holds the last text or selector answer; it stays null until one arrives, and the
        /// option-list path never sets it.
        /// </summary>
        private String _inputValue;

        private HtmlElement divOption;
        private HtmlElement divContent;

        public event EventHandler Input;

        protected virtual void OnInput()
        {
            if (Input != null)
            {
                this.Input(this, new EventArgs());
            }
        }

        public IMessageCommandConsumer MessageCommandConsumer { get; set; }

        public MessageInputWindowView()
        {
            this.InitializeComponent();
            this.Loading += MessageInputWindowView_Loading;
        }



        private void MessageInputWindowView_Loading(object sender, EventArgs e)
        {
            this.Window.IsNoFrame = true;
        }


        /// <summary>
        /// Trace: StringInput adds the text input to divOption and, because it is not one of the
        /// selector types, also adds the option list to divContent; ItemSelection adds only the
        /// selector; any other type adds only the option list.
        /// </summary>
        public void Refresh()
        {
            var inputDataType = this.MessageCommandConsumer.MessageCommand.InputDataType;
            if (inputDataType == InputDataType.NumberInput ||
                inputDataType == InputDataType.StringInput)
            {
                this.AddInputView();
            }

            if (inputDataType == InputDataType.CharacterSelection ||
                inputDataType == InputDataType.DungeonSelection ||
                inputDataType == InputDataType.Skill ||
                inputDataType == InputDataType.ItemSelection)
            {
                this.AddSelectorView(inputDataType);
            }
            else
            {
                this.SetSelectionItem();
            }
        }

        private void AddInputView()
        {
            var messageInputView = new MessageInputView();
            messageInputView.OKClicked += this.control_OKClicked;
            this.Add(messageInputView, this.divOption);
        }

        private void AddSelectorView(InputDataType type)
        {
            var selectorView = new MessageSelectorView();
            selectorView.TargetSelector = this.MessageCommandConsumer.MessageCommand.TargetSelector;
            selectorView.InputDataType = type;
            selectorView.OKClicked += this.selectorView_OKClicked;
            this.Add(selectorView, this.divOption);
        }

        private void SetSelectionItem()
        {
            var controler = new MessageSelectionView();
            controler.SetOptions(this.MessageCommandConsumer, true);
            controler.Selected += this.control_Selected;
            controler.Loaded += this.control_Loaded;
            this.Add(controler, this.divContent);
        }

        private void selectorView_OKClicked(object sender, QuestNotesCommon.Extend.EventArgs<QuestNotesCommon.Interface.IDetailData> e)
        {
            var control = sender as MessageSelectorView;
            control.OKClicked -= this.selectorView_OKClicked;
            // A selector answer without a value stores an empty string instead of null, so an
            // empty answer can be told apart from no answer at all.
            if (e.Value != null)
            {
                this._inputValue = e.Value.Id;
            }
            else
            {
                this._inputValue = "";
            }
            this.OnInput();
            this.Window.Close();
            this.MessageCommandConsumer.GoNext();

        }

        private void control_Loaded(object sender, EventArgs e)
        {
            // Recomputes the window's top position once the option list has loaded.
            this.Window.AdjustTop();
        }


        private void control_Selected(object sender, QuestNotesCommon.Extend.EventArgs<String> e)
        {
            this.OnInput();

            this.Window.Close();
            var control = sender as MessageSelectionView;
            control.Selected -= this.control_Selected;
            // The option-list path ends in InvokeSelection instead of GoNext and leaves
            // _inputValue unchanged.
            this.MessageCommandConsumer.InvokeSelection(e.Value);
        }

        private void control_OKClicked(object sender, QuestNotesCommon.Extend.EventArgs<String> e)
        {
            this._inputValue = e.Value;
            this.OnInput();

            this.Window.Close();
            var control = sender as MessageInputView;
            control.OKClicked -= this.control_OKClicked;
            this.MessageCommandConsumer.GoNext();
        }

        public override double WindowWidth
        {
            get { return 500d; }
        }

        public String GetInputValue()
        {
            return this._inputValue;
        }

        private void InitializeComponent()
        {
            this.divOption = this.FindElement("divOption");
            this.divContent = this.FindElement("divContent");
        }
    }
}

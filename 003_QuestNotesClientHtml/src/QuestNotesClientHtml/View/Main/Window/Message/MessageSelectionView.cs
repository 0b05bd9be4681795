/*
 * Renders the consumer's selectable options as a list bound through DataContext and reports the
 * user's pick through Selected. SetOptions must be called before the control loads, because it
 * both builds the Options data and subscribes the Loaded handler. When the control is operatable,
 * that handler calls the script function delayEnable. Script code calls Select with the chosen
 * value.
 */
using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Command;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Window.Message
{
    public class MessageSelectionView : HtmlControlBase
    {
        private Boolean _isOperatable;

        private HtmlElement container;

        public MessageSelectionView()
        {
            this.InitializeComponent();
        }

        public void SetOptions(IMessageCommandConsumer consumer, Boolean isOperatable)
        {
            this._isOperatable = isOperatable;
            var options = new MessageSelectionView.Options();
            // Each option's Text is resolved against consumer.Invoker, while EventId is copied as
            // is; ToList builds the list once, so later changes to SelectableOptions are not
            // reflected.
            options.Items = consumer.SelectableOptions.Select(
                p => new SelectItem
                {
                    Text = p.Text.GetActualValue(consumer.Invoker),
                    EventId = p.EventId
                }).ToList();
            this.DataContext = options;

            this.Loaded += this.MessageSelectionView_Loaded;
        }

        private void MessageSelectionView_Loaded(object sender, EventArgs e)
        {
            if (this._isOperatable)
            {
                this.Invoke("delayEnable");
            }
        }

        public event EventHandler<QuestNotesCommon.Extend.EventArgs<String>> Selected;

        protected virtual void OnSelected(QuestNotesCommon.Extend.EventArgs<String> e)
        {
            if (this.Selected != null)
            {
                this.Selected(this, e);
            }
        }

        [ScriptCallable(typeof(ScriptCaller<MessageSelectionView, String>))]
        public void Select(String index)
        {
            this.OnSelected(new QuestNotesCommon.Extend.EventArgs<String>(index));
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
        }

        public class Options : StructuralObjectBase
        {
            [DataMember]
            public List<SelectItem> Items { get; set; }
        }

        public class SelectItem : StructuralObjectBase
        {
            [DataMember]
            public String Text { get; set; }
            [DataMember]
            public String EventId { get; set; }
        }
    }
}

/*
 * Binds the control's container element and adds no behaviour beyond that.
 */
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.View.Main.Editor.AI
{
    public class AIActionView : HtmlControlBase
    {
        HtmlElement container;

        public AIActionView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
        }
    }
}

namespace QuestNotesClientHtml.View.Entrance.AvailableSelect
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Document;
    using PhoneGapSharpCore.Document.Elements;
    public partial class AvailableSelectView : PopupView
    {
        private HtmlElement container;

        private HtmlElement radiosClass;

        private HtmlElement divButtonOK;

        private HtmlElement buttonOK;

        private HtmlElement buttonCancel;

        private void InitializeComponent()
        {
            this.container                  = base.FindElement("container");
            this.radiosClass                = base.FindElement("radiosClass");
            this.divButtonOK                = base.FindElement("divButtonOK");
            this.buttonOK                   = base.FindElement("buttonOK");
            this.buttonCancel               = base.FindElement("buttonCancel");
        }
    }
}

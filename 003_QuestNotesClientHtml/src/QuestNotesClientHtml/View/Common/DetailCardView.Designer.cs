namespace QuestNotesClientHtml.View.Common
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Document;
    using PhoneGapSharpCore.Document.Elements;
    public partial class DetailCardView
    {
        private HtmlElement divMovable;

        private HtmlElement container;

        private global::PhoneGapSharpCore.Document.Elements.Image illustrate;

        private HtmlElement spanEffect;

        private HtmlElement spanDescription;

        private HtmlElement divFrame;

        private HtmlElement divFrameBack;

        private HtmlElement cardViewContainer;

        private HtmlElement divRightText;

        private global::PhoneGapSharpCore.Document.Elements.Image icon;

        private HtmlElement spanName;

        private HtmlElement divItemType;

        private HtmlElement spanIllust;

        private void InitializeComponent()
        {
            this.divMovable                 = base.FindElement("divMovable");           
            this.container                  = base.FindElement("container");
            this.illustrate                 = base.FindElement<global::PhoneGapSharpCore.Document.Elements.Image>("illustrate");
            this.spanEffect                 = base.FindElement("spanEffect");
            this.spanDescription            = base.FindElement("spanDescription");
            this.divFrame                   = base.FindElement("divFrame");
            this.divFrameBack               = base.FindElement("divFrameBack");
            this.cardViewContainer          = base.FindElement("cardViewContainer");
            this.divRightText               = base.FindElement("divRightText");
            this.icon                       = base.FindElement<global::PhoneGapSharpCore.Document.Elements.Image>("icon");
            this.spanName                   = base.FindElement("spanName");
            this.divItemType                = base.FindElement("divItemType");
            this.spanIllust                 = base.FindElement("spanIllust");
        }
    }
}

namespace QuestNotesClientHtml.View.Entrance.CharacterSelect
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Document;
    using PhoneGapSharpCore.Document.Elements;
    using System;
    public partial class CharacterSelectView
    {
        private HtmlElement divOuter;

        private HtmlElement characterSlot1Div;

        private HtmlElement buttonGear;

        private HtmlElement divGear;

        private HtmlElement divSelectSlot;

        private HtmlElement buttonSelectSlot;

        private HtmlElement buttonOK;

        private HtmlElement buttonCancel;

        private void InitializeComponent()
        {
            this.divOuter = base.FindElement("divOuter");          
            this.characterSlot1Div = base.FindElement("characterSlot1Div");
            this.buttonGear = base.FindElement("buttonGear");
            this.divGear = base.FindElement("divGear");
            this.divSelectSlot = base.FindElement("divSelectSlot");
            this.buttonSelectSlot = base.FindElement("buttonSelectSlot");
            this.buttonOK = base.FindElement("buttonOK");
            this.buttonCancel = base.FindElement("buttonCancel");
        }
    }

    public class CharacterSelectViewMenu : ContextMenuBase
    {
        private HtmlElement container;

        private HtmlElement buttonReturn;

        private HtmlElement buttonDelete;

        public event EventHandler<EventArgs> DeleteClicked;

        private void OnDeleteClicked()
        {
            if (DeleteClicked != null)
            {
                DeleteClicked(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> ReturnClicked;

        private void OnReturnClicked()
        {
            if (ReturnClicked != null)
            {
                ReturnClicked(this, new EventArgs());
            }
        }

        public CharacterSelectViewMenu()
        {
            this.InitializeComponent();
            this.buttonDelete.Clicked += this.buttonDelete_Clicked;
            this.buttonReturn.Clicked += this.buttonReturn_Clicked;
        }

        private void buttonReturn_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(true);
            this.OnReturnClicked();
        }

        private void buttonDelete_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(true);
            this.OnDeleteClicked();
        }
        
        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.buttonReturn = base.FindElement("buttonReturn");
            this.buttonDelete = base.FindElement("buttonDelete");
        }
    }
}

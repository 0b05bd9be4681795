#line hidden
namespace QuestNotesClientHtml.View.Main.Window.Craft
{
	public partial class CraftWindowView
    {
        private PhoneGapSharpCore.Document.HtmlElement container;
		private PhoneGapSharpCore.Document.HtmlElement divRecipeItem;
		private PhoneGapSharpCore.Document.HtmlElement divItemRecipeName;
		private PhoneGapSharpCore.Document.HtmlElement buttonEdit;
		private PhoneGapSharpCore.Document.HtmlElement divResultItem;
		private PhoneGapSharpCore.Document.HtmlElement divItemResultName;
		private PhoneGapSharpCore.Document.HtmlElement divButtonOK;
		private PhoneGapSharpCore.Document.HtmlElement buttonOK;
		private PhoneGapSharpCore.Document.HtmlElement buttonCancel;
		
		private void InitializeComponent()
		{
			container = FindElement("container");
			divRecipeItem = FindElement("divRecipeItem");
			divItemRecipeName = FindElement("divItemRecipeName");
			buttonEdit = FindElement("buttonEdit");
			divResultItem = FindElement("divResultItem");
			divItemResultName = FindElement("divItemResultName");
			divButtonOK = FindElement("divButtonOK");
			buttonOK = FindElement("buttonOK");
			buttonCancel = FindElement("buttonCancel");
		}
	}
}

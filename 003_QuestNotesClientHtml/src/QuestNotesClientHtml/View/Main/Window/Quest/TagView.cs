/*
 * A control holding a single container element with cascading data context turned off. Whoever
 * adds it assigns its DataContext, as QuestWindowView does with a CharacterScenario.
 */
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.View.Main.Window.Quest
{
	/// <summary>
	/// define TagView
	/// </summary>
	public class TagView : HtmlControlBase
	{

		#region declaration

		HtmlElement container;

		#endregion

		#region コンストラクタ

		public TagView ()
		{
			InitializeComponent();
			CascadeDataContextEnabled = false;

		}

		#endregion // end region on コンストラクタ

		void InitializeComponent()
		{
			container = FindElement("container");
		}

	}
}

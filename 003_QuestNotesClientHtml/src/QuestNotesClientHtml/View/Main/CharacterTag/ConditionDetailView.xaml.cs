/*
 * A control that only binds its container element by id when constructed. It adds no behavior
 * beyond that binding.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.CharacterTag
{
	public class ConditionDetailView : HtmlControlBase
	{
		#region Design Properties

		protected HtmlElement container;

		#endregion

		public ConditionDetailView()
		{
			this.InitializeComponent();
		}

		#region Name Generated

		protected void InitializeComponent()
		{
			this.container = this.FindElement("container");
		}

		#endregion

	}
}

/*
 * Shows a CharacterTagView for each party member. With no party, it shows only the local
 * character. Refresh rebuilds from UserDataManager, and when in a party it subscribes to the
 * member collection so any change rebuilds the tags.
 */
using PhoneGapSharpCore.Document;
using System.Collections.Specialized;
using QuestNotesCommon.Message;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.CharacterTag
{
	public class PartyTagView : HtmlControlBase
	{

		#region Design Properties

		protected HtmlElement container;

		#endregion

		public PartyTagView()
		{
			this.InitializeComponent();
		}

		public void Refresh()
		{
			this.Clear();
			if (UserDataManager.Character.Party == null)
			{
				this.AddCharacterTag(UserDataManager.Character);
				return;
			}

			UserDataManager.Character.Party.Character.CollectionChanged += this.Character_CollectionChanged;

			this.AddPartyCharacterTag();
		}

		private void AddCharacterTag(Character character)
		{
			var character_tag_view = new CharacterTagView();
			character_tag_view.IsHitTestVisibleTag = false;
			character_tag_view.Character = character;
			this.Add(character_tag_view);
		}
		
		private void AddPartyCharacterTag()
		{
			foreach (var character in UserDataManager.Character.Party.Character)
			{
				AddCharacterTag(character);
			}
		}

		/// <summary>
		/// Any add, remove or move rebuilds the whole list rather than applying just that change.
		/// </summary>
		void Character_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.Clear();
			this.AddPartyCharacterTag();
		}

		#region Name Generated

		protected void InitializeComponent()
		{
			this.container = this.FindElement("container");
		}

		#endregion

	}
}

/*
 * Shows a guest character's thumbnail and its latest chat message. Character is stored as
 * DataContext and must be set before Loaded, which subscribes to its PropertyChanged; Unloaded
 * unsubscribes. The message container starts collapsed. ShowMessage reveals the conversation view,
 * and for Talk or Emote also the container, while ChatContent turning null hides both. Holding the
 * thumbnail opens a CharacterTagViewMenu at the cursor.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Utility;
using QuestNotesClientHtml.View.Main.Log;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using PhoneGapSharpCore;
using QuestNotesCommon.Message;

namespace QuestNotesClientHtml.View.Main.CharacterTag
{
	public class GuestCharacterTagView : HtmlControlBase
	{
		#region Design Properties

		protected HtmlElement container;
		protected HtmlElement containerStatus;
		protected HtmlElement divStatus;
		protected HtmlElement thumbnailContainer;
		protected HtmlElement thumbnail;
		protected HtmlElement divMessageContainer;
		protected ConversationView conversationView;

		#endregion

		public Character Character
		{
			// Character is just DataContext cast with as, so a DataContext of any other type reads
			// as null.
			get { return DataContext as Character; }
			set { DataContext = value; }
		}
		
		public GuestCharacterTagView()
		{
			this.InitializeComponent();

			this.thumbnailContainer.Holded += container_Holded;
			divMessageContainer.Visibility = Visibility.Collapsed;
			Loaded += GuestCharacterTagView_Loaded;
			Unloaded += GuestCharacterTagView_Unloaded;
		}

		void GuestCharacterTagView_Loaded(object sender, System.EventArgs e)
		{
			// Chat already present when loading is shown at once, so a tag created
			// mid-conversation still shows its message.
			this.Character.PropertyChanged += this.Character_PropertyChanged;
			if (this.Character.ChatContent != null)
			{
				ShowMessage();
			}

			DetailUtility.BindEvent(thumbnailContainer, Character);
		}

		void GuestCharacterTagView_Unloaded(object sender, System.EventArgs e)
		{
			this.Character.PropertyChanged -= this.Character_PropertyChanged;
		}

		private void Character_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only ChatContent changes matter here; a null value hides both the container and the
			// conversation view.
			if (e.IsPropertyOf(Capitalize.With("ChatContent")))
			{
				if (this.Character.ChatContent == null)
				{
					
					divMessageContainer.Visibility = Visibility.Collapsed;
					conversationView.Visibility = Visibility.Collapsed;
				}
				else
				{
					ShowMessage();
				}
			}
		}

		private void ShowMessage()
		{
			// Only Talk and Emote reveal the container. Other types show the conversation view but
			// leave the container as it was.
			if (this.Character.ChatContent.Type == ChatMessageType.Talk
				|| this.Character.ChatContent.Type == ChatMessageType.Emote
				)
			{
				this.divMessageContainer.Visibility = Visibility.Visible;
			}
				
			this.conversationView.Visibility = Visibility.Visible;
			// Clearing first keeps only the newest message in the view.
			this.conversationView.ClearMessages();
			this.conversationView.AddMessage(this.Character, this.Character.ChatContent.Fragments, this.Character.ChatContent.Type , true);
			return;
		}

		private void container_Holded(object sender, HtmlElementEventArgs e)
		{
			var contextMenu = new CharacterTagViewMenu(this.Character);
			contextMenu.ShowAtCursorLocation();
		}

		#region Name Generated

		protected void InitializeComponent()
		{
			this.container = this.FindElement("container");
			this.containerStatus = this.FindElement("containerStatus");
			this.divStatus = this.FindElement("divStatus");
			this.thumbnailContainer = this.FindElement("thumbnailContainer");
			this.thumbnail = this.FindElement("thumbnail");
			this.divMessageContainer = this.FindElement("divMessageContainer");
			this.conversationView = this.FindControl<ConversationView>("conversationView");
		}

		#endregion

	}
}

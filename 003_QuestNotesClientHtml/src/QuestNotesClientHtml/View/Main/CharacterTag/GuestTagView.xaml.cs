/*
 * Keeps a short list of guest tags, both as child controls and in _characterTags, ordered oldest
 * first. Adding a character replaces its old tag. The list holds at most five tags, and each tag
 * removes itself five seconds after it was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.CharacterTag
{
	public class GuestTagView : HtmlControlBase
	{
		#region fields

		private List<GuestCharacterTagView> _characterTags;

		#endregion
		
		#region Design Properties

		protected HtmlElement container;

		#endregion

		public GuestTagView()
		{
			this.InitializeComponent();
			this._characterTags = new List<GuestCharacterTagView>();
		}

		private void RemoveSameCharacterTag(Character character)
		{
			var characterTag = this._characterTags.Where(p=>p.Character.Id == character.Id).FirstOrDefault();
			if (characterTag != null)
			{
				this.Remove(characterTag);
				this._characterTags.Remove(characterTag);
			}
		}

		public void AddCharacterTag(Character character)
		{
			this.RemoveSameCharacterTag(character);

			var character_tag = new GuestCharacterTagView{ DataContext = character };
			this.Add(character_tag);
			this._characterTags.Add(character_tag);

			// Example: with five tags shown, adding a sixth drops index 0, the oldest, so five
			// remain.
			if (this._characterTags.Count > 5)
			{
				var tag = this._characterTags[0];
				this._characterTags.Remove(tag);
				this.Remove(tag);
			}

			var span = TimeSpan.FromMilliseconds(5*1000);
			UserDataManager.AsyncContext.Delay(span).ContinueWithOnDispatcher(p =>
			{
				// The tag may already be gone through the cap, a re-add or ClearTags. A re-added
				// character's older timer holds the old instance, so it cannot remove the new tag.
				if (this._characterTags.Contains(character_tag))
				{
					this._characterTags.Remove(character_tag);
					this.Remove(character_tag);
				}
			});
		}

		public void ClearTags()
		{
			foreach (var tag in _characterTags)
			{
				this.Remove(tag);
			}
			_characterTags.Clear();
		}

		#region Name Generated

		protected void InitializeComponent()
		{
			this.container = this.FindElement("container");
		}

		#endregion

	}
}

/*
 * Card view for a character that sets its decorations from the character's data. The banner shows
 * only for a player character outside the party, the quill only for player characters, and a
 * license view is added to its container when the player character has license data.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Resoruce;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Common.Card
{
	public class CharacterCardView: HtmlControlBase
		, ICardView
	{
		private readonly Character _character;

		public CharacterCardView(Character character)
		{
			// The elements must be found first, because the rest of the constructor reads them.
			this.InitializeComponent();
			this._character = character;

			//装飾の表示非表示を更新
			this.divBanner.Visibility = Visibility.Hidden;
			if (this._character.CharacterBase.IsPlayerCharacter)
			{
				if (!this._character.IsPartyMember)
				{
					this.divBanner.Visibility = Visibility.Visible;
				}
				this.divQuil.Visibility = Visibility.Visible;
				//ライセンス取得アイコンの表示非表示を更新
				if (this._character.CharacterBase.PlayerCharacter.LicenseData != null)
				{
					var view = new LicenseView(this._character.CharacterBase.PlayerCharacter.LicenseData);
					this.Add(view, this.licenseContainer);
				}
			}
			else
			{
				this.divQuil.Visibility = Visibility.Hidden;
			}
		}

		#region UI definition

		HtmlElement container;
		HtmlElement divQuil;
		HtmlElement divBanner;
		HtmlElement licenseContainer;

		private void InitializeComponent()
		{
			this.container = this.FindElement("container");
			this.divQuil = this.FindElement("divQuil");
			this.divBanner = this.FindElement("divBanner");
			this.licenseContainer = this.FindElement("licenseContainer");
		}

		#endregion
	}
}

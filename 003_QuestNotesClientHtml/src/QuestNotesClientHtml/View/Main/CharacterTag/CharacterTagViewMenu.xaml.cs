/*
 * A context menu of actions on one character. InitializeComponent binds the row and button fields,
 * and the constructor then wires each button's Clicked handler. HideAllButtons collapses every
 * row, and SetVisible shows only the rows that fit the local player's relation to the target, read
 * from UserDataManager when the menu is built. Each handler runs one action with _character,
 * usually its Id, and then calls Close(true). Because visibility is fixed when the menu is built,
 * later changes to friends, party, room or blocks do not update an open menu.
 */
using System.Linq;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesClientHtml.View.Main.Window;

namespace QuestNotesClientHtml.View.Main.CharacterTag
{
	public class CharacterTagViewMenu : ContextMenuBase
	{
		#region field

		/// <summary>
		/// The character the menu acts on. It is set once in the constructor and read by SetVisible
		/// and by every click handler.
		/// </summary>
		private Character _character;

		#endregion

		#region Design Properties

		/// <summary>
		/// Each action is a div row paired with its button. Visibility is switched on the div, so
		/// the whole row shows or hides together.
		/// </summary>
		protected HtmlElement container;
		protected HtmlElement divOperate;
		protected Button buttonOperate;
		protected HtmlElement divTalk;
		protected Button buttonTalk;
		protected HtmlElement divTrade;
		protected Button buttonTrade;
		protected HtmlElement divRoom;
		protected Button buttonRoom;
		protected HtmlElement divRoomGiveOwner;
		protected Button buttonRoomGiveOwner;
		protected HtmlElement divRoomKick;
		protected Button buttonRoomKick;
		protected HtmlElement divFriend;
		protected Button buttonFriend;
		protected HtmlElement divFriendRemove;
		protected Button buttonFriendRemove;
		protected HtmlElement divParty;
		protected Button buttonParty;
		protected HtmlElement divPartyKick;
		protected Button buttonPartyKick;
		protected HtmlElement divBlock;
		protected Button buttonBlock;
		protected HtmlElement divBlockRemove;
		protected Button buttonBlockRemove;
		protected HtmlElement divReport;
		protected Button buttonReport;
		protected HtmlElement divDetail;
		protected Button buttonDetail;

		#endregion

		public CharacterTagViewMenu(Character character)
		{
			// Must come first: the button fields are null until FindElement fills them, so wiring
			// Clicked before this would fail.
			this.InitializeComponent();
			this._character = character;

			buttonBlock.Clicked += buttonBlock_Clicked;
			buttonBlockRemove.Clicked += buttonBlockRemove_Clicked;
			buttonDetail.Clicked += buttonDetail_Clicked;
			buttonFriend.Clicked += buttonFriend_Clicked;
			buttonFriendRemove.Clicked += buttonFriendRemove_Clicked;
			buttonParty.Clicked += buttonParty_Clicked;
			buttonPartyKick.Clicked += buttonPartyKick_Clicked;
			buttonOperate.Clicked += this.buttonOperate_Clicked;
			buttonTrade.Clicked += this.buttonTrade_Clicked;
			buttonTalk.Clicked += this.buttonTalk_Clicked;
			buttonRoomGiveOwner.Clicked += this.ButtonRoomGiveOwner_Clicked;
			buttonReport.Clicked += this.ButtonReport_Clicked;
			buttonRoom.Clicked += this.ButtonRoom_Clicked;
			buttonRoomKick.Clicked += this.ButtonRoomKick_Clicked;

			// HideAllButtons must run first because SetVisible only ever sets rows to Visible. A
			// row left visible by the markup would otherwise stay shown whatever the rules say.
			this.HideAllButtons();
			this.SetVisible();
		}

		private void ButtonReport_Clicked(object sender, HtmlElementEventArgs e)
		{
			// These nested initializers have no new, so they assign into the WindowContent and
			// ViewModel objects the window already holds; only CharacterId is set before Show.
			new WindowView<ReportWindowView>()
			{
				WindowContent =
				{
					ViewModel =
					{
						CharacterId = _character.Id
					}
				}
			}.Show();
			this.Close(true);
		}

		#region Private Methods

		private void HideAllButtons()
		{
			divDetail.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divTrade.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divTalk.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divParty.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divPartyKick.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divFriendRemove.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divFriend.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divBlockRemove.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divBlock.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divOperate.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divRoom.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divRoomGiveOwner.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divReport.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
			divRoomKick.Visibility = (PhoneGapSharpCore.Document.Visibility.Collapsed);
		}

		/// <summary>
		/// True when the current scene's character list has an entry with the target's Id.
		/// SetVisible computes it once and reuses it for the trade, party and room checks.
		/// </summary>
		private bool IsInSameBoard()
		{
			return
				UserDataManager.Scene.GetCharacters().Where(p => p.Id == this._character.Id).Any();
		}

		/// <summary>
		/// Checks run in order. Detail is always shown, and the local player's own tag stops there.
		/// Any other character gets Report, the IsOriginal rules below, and finally the Operate
		/// check.
		/// </summary>
		private void SetVisible()
		{
			var isInSameBoard = this.IsInSameBoard();

			//詳細
			divDetail.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
			if (this._character.Id == UserDataManager.Character.Id)
			{
				//自分ならこれ以上処理しない
				return;
			}

			// The talk, trade, friend, party, room and block options below apply only when the
			// target has IsOriginal set.
			divReport.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;

			//オリジナルキャラクターが
			if (this._character.IsOriginal)
			{
				//会話
				if (!this._character.IsPartyMember
					&& this._character.IsLogin)
				{
					// Talk needs the target logged in with IsPartyMember clear. Trade is nested
					// inside that check, so it also needs the same board and
					// UserDataManager.IsActiveScene false.
					divTalk.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;

					//取引
					if (isInSameBoard &&
						!UserDataManager.IsActiveScene)
					{
						divTrade.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
					}
				}

				//フレンド
				if (UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == this._character.Id).Any())
				{
					//フレンド解除
					divFriendRemove.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
				}
				else
				{
					//フレンド加入
					divFriend.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
				}

				// Party and room options need the target on the same board, and each also needs
				// the local character to own the party or room (OwnerId equals its own Id).
				if (isInSameBoard)
				{
					//パーティの呼びかけ
					if (UserDataManager.Character.Party != null
						&& UserDataManager.Character.Party.OwnerId == UserDataManager.Character.Id
						)
					{
						// If the target is not in the local party, an invite is offered only when
						// it is logged in with IsPartyMember clear. If it is already in the party,
						// kick is offered instead.
						if (UserDataManager.Character.Party.Character.Find(_character.Id) == null)
						{
							if (this._character.IsLogin
								&& !this._character.IsPartyMember)
							{
								divParty.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
							}
						}
						else
						{
							divPartyKick.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
						}
					}

					//ルームの呼びかけ
					var room = UserDataManager.Character.CharacterBase.PlayerCharacter.Room;
					if (room != null
						&& room.OwnerId == UserDataManager.Character.Id)
					{
						// A target already in the owned room gets give-owner and kick; any other
						// target gets the room invite.
						if (room.Characters.Any(p => p.Id == this._character.Id))
						{
							//渡せる
							divRoomGiveOwner.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
							divRoomKick.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
						}
						else
						{
							//招待
							divRoom.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
						}
					}
				}

				//まだブロックしてない、かつ
				if (UserDataManager.User.Block.Where(p => p.IsCharacter && p.Target == _character.Id).FirstOrDefault() ==
					null)
				{
					//ブロック
					divBlock.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
				}
				else
				{
					//アンブロック
					divBlockRemove.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
				}
			}

			// This check is outside the IsOriginal block. For example, a non-original target in
			// the local party with IsPartyMember set shows Detail, Report and Operate only.
			if (_character.IsSamePartyWith(UserDataManager.Character.Id) && this._character.IsPartyMember)
			{
				//操作
				divOperate.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
			}
		}

		#endregion

		#region event

		private void buttonTalk_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Points the log view at the character's name before showing it, so the chat opens
			// addressed to that character.
			var mainView = UserDataManager.MainView as LayoutRootView;
			mainView.LogView.ViewModel.Target = this._character.Name;
			mainView.ShowLogView();

			this.Close(true);
		}

		private void buttonTrade_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.InviteToTrade(this._character.Id);

			this.Close(true);
		}

		private void ButtonRoomKick_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.KickFromRoom(this._character.Id, true);

			this.Close(true);
		}
		private void ButtonRoom_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.InviteToRoom(this._character.Id);

			this.Close(true);
		}

		private void ButtonRoomGiveOwner_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.GiveRoomOwner(this._character.Id);

			this.Close(true);
		}

		private void buttonOperate_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Operate passes the whole Character object, while the other actions pass only its Id.
			UserDataManager.OperateContext.Manipulate(_character);

			this.Close(true);
		}

		private void buttonParty_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.InviteToParty(this._character.Id);

			this.Close(true);
		}

		private void buttonPartyKick_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.KickFromParty(this._character.Id);

			this.Close(true);
		}

		private void buttonFriendRemove_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.RemoveFriend(this._character.Id);

			this.Close(true);
		}

		private void buttonFriend_Clicked(object sender, HtmlElementEventArgs e)
		{
			UserDataManager.Character.CharacterBase.PlayerCharacter.InviteToFriend(this._character.Id);

			this.Close(true);
		}

		private void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
		{
			DetailView.Show(_character);

			this.Close(true);
		}

		private void buttonBlockRemove_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Looks up the same Character-type block entry that SetVisible checked. If it is gone
			// by now, nothing is removed, but the menu still closes.
			var block = UserDataManager.User.Block.Where(p => p.IsCharacter && p.Target == _character.Id).FirstOrDefault();
			if (block != null)
			{
				UserDataManager.User.RemoveBlock(block);
			}

			this.Close(true);
		}

		private void buttonBlock_Clicked(object sender, HtmlElementEventArgs e)
		{
			// A BlockType.Character entry is what SetVisible and buttonBlockRemove later match
			// through IsCharacter and Target.
			UserDataManager.User.AddBlock(BlockType.Character, this._character.Id);

			this.Close(true);
		}

		#endregion


		#region Name Generated

		/// <summary>
		/// Binds every design field by element id, so these ids must match the markup.
		/// </summary>
		protected void InitializeComponent()
		{
			this.container = this.FindElement("container");
			this.divOperate = this.FindElement("divOperate");
			this.buttonOperate = this.FindElement<Button>("buttonOperate");
			this.divTalk = this.FindElement("divTalk");
			this.buttonTalk = this.FindElement<Button>("buttonTalk");
			this.divTrade = this.FindElement("divTrade");
			this.buttonTrade = this.FindElement<Button>("buttonTrade");
			this.divRoom = this.FindElement("divRoom");
			this.buttonRoom = this.FindElement<Button>("buttonRoom");
			this.divRoomGiveOwner = this.FindElement("divRoomGiveOwner");
			this.buttonRoomGiveOwner = this.FindElement<Button>("buttonRoomGiveOwner");
			this.divRoomKick = this.FindElement("divRoomKick");
			this.buttonRoomKick = this.FindElement<Button>("buttonRoomKick");
			this.divFriend = this.FindElement("divFriend");
			this.buttonFriend = this.FindElement<Button>("buttonFriend");
			this.divFriendRemove = this.FindElement("divFriendRemove");
			this.buttonFriendRemove = this.FindElement<Button>("buttonFriendRemove");
			this.divParty = this.FindElement("divParty");
			this.buttonParty = this.FindElement<Button>("buttonParty");
			this.divPartyKick = this.FindElement("divPartyKick");
			this.buttonPartyKick = this.FindElement<Button>("buttonPartyKick");
			this.divBlock = this.FindElement("divBlock");
			this.buttonBlock = this.FindElement<Button>("buttonBlock");
			this.divBlockRemove = this.FindElement("divBlockRemove");
			this.buttonBlockRemove = this.FindElement<Button>("buttonBlockRemove");
			this.divReport = this.FindElement("divReport");
			this.buttonReport = this.FindElement<Button>("buttonReport");
			this.divDetail = this.FindElement("divDetail");
			this.buttonDetail = this.FindElement<Button>("buttonDetail");
		}

		#endregion
	}
}

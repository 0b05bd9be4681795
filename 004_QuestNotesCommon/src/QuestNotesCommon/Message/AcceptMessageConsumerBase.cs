/*
 * Handles an accepted invitation by looking up the sending character and branching on InviteType
 * to party, friend, trade or trade-start handling; subclasses supply the trade-start step. Party
 * acceptance takes one of two paths. If the local party is unset or default, the whole party is
 * fetched. Otherwise only the new member is inserted at the position Party.ReplaceOrder gives it.
 * Both paths end in JoinParty, which makes the member speak, adds it to the scene and shows its
 * detail view. Friend and trade acceptance log a message, then update the local friend entry or
 * commit the pending trade.
 */
namespace QuestNotesCommon.Message
{
	using System.Linq;
	using QuestNotesCommon.DataContainer;
	using QuestNotesCommon.Dependency;
	using QuestNotesCommon.Enums;
	using QuestNotesCommon.Extend;
	using QuestNotesCommon.Manager;
	using QuestNotesCommon.Model;
	using QuestNotesCommon.Model.Entity;
	using QuestNotesCommon.Model.Service;
	using QuestNotesCommon.Utility;

	public abstract class AcceptMessageConsumerBase : MessageConsumerBase<AcceptMessage>
	{
		public override void Invoke()
		{
			// The character may be null if the container lacks it: AcceptParty and AcceptFriend
			// check for that, AcceptTrade does not use it, and any other InviteType does nothing.
			Character character = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);
			if (this.Message.InviteType == InviteType.Party)
			{
				this.AcceptParty(character);
			}
			else if (this.Message.InviteType == InviteType.Friend)
			{
				this.AcceptFriend(character);
			}
			else if (this.Message.InviteType == InviteType.Trade)
			{
				this.AcceptTrade(character);
			}
			else if (this.Message.InviteType == InviteType.TradeStart)
			{
				this.AcceptTradeStart(character);
			}
		}

		protected abstract void AcceptTradeStart(Character character);

		private void AcceptParty(Character character)
		{
			if (character != null)
			{
				if (UserDataManager.Character.Id != character.Id)
				{
					// Only a character other than the current one whose id starts with the current
					// user's id plus "@" is flagged as a party member.
					if (character.Id.StartsWith(UserDataManager.User.Id + "@"))
					{
						character.IsPartyMember = true;
					}
				}
			}

			if ((UserDataManager.Character.Party == null) || UserDataManager.Character.Party.IsDefault())
			{
				// 初期化した直後に他人からパーティを組む依頼を受けた場合はパーティ情報を同期するようなメッセージを送る
				UserDataManager.AsyncContext.RequestAsync(() =>
				{
					// The message's TargetId is what gets passed to GetPartyAsync, and
					// GetPartyCompleted receives the resulting party.
					UserDataManager.QuestNotesClient.GetPartyAsync(this.Message.TargetId, this.GetPartyCompleted);
				}, false);
			}
			else
			{
				// The sender's load task from CharacterLoadMonitor must complete before the
				// pending invite is cleared and the sender's status is fetched.
				UserDataManager.ActionManager.CharacterLoadMonitor.CreateEmptyTask(this.Message.FromCharacterId).ContinueWithOnDispatcher(p =>
				{
					UserDataManager.Character.Party.InvitingCharacterId = null;
					UserDataManager.QuestNotesClient.GetCharacterWithFlagAsync(this.Message.FromCharacterId, GetCharacterDataFlag.Status, (Character characterLoaded) =>
					{
						if (characterLoaded.IsPartyMember)
						{
							TutorialUtility.ShowTutorial(TutorialType.PartyNPC);
						}

						CharacterClass mainClass = characterLoaded.CharacterBase.GetMainClass();
						if (mainClass != null)
						{
							TutorialUtility.ShowTutorial(mainClass.Class);
						}

						// A temporary party made from the current members plus the newcomer lets
						// ReplaceOrder decide the newcomer's slot; for example, if ordering puts
						// it at index 1 of three, it is inserted at index 1 of the real two-member
						// list.
						Party party = new Party()
						{
							Character = UserDataManager.Character.Party.Character.ToObservableCollection()
						};

						party.Character.Add(characterLoaded);
						party.ReplaceOrder();
						var index = party.Character.IndexOf(characterLoaded);
						UserDataManager.Character.Party.Character.Insert(index, characterLoaded);
						this.JoinParty(characterLoaded);
					});
				});
			}
		}

		private void GetPartyCompleted(Party party)
		{
			// Members who are not away only need their pending load awaited, while away members
			// are loaded for the current board; all are then stored in the container before the
			// party is replaced.
			var otherCharacters = party.Character.Where(p => p.Id != UserDataManager.Character.Id).ToList();
			var waitLoadingTasks = otherCharacters.Where(p => p.IsAway == false)
				.Select(p => UserDataManager.ActionManager.CharacterLoadMonitor.CreateEmptyTask(p.Id)).ToList();
			var otherLoadingTasks = otherCharacters.Where(p => p.IsAway == true)
				.Select(p => UserDataManager.ActionManager.CharacterLoadMonitor.Load(UserDataManager.Character.Board, p.Id));
			waitLoadingTasks.AddRange(otherLoadingTasks);

			UserDataManager.AsyncContext.WhenAll(waitLoadingTasks).ContinueWithOnDispatcher(loadResult =>
			{
				var setContainerTasks = otherCharacters.Select(p => DataContainerManager.CharacterContainer.Set(p));
				UserDataManager.AsyncContext.WhenAll(setContainerTasks).ContinueWithOnDispatcher(p =>
				{
					// The party is swapped in and members joined only after every container Set
					// finishes, whereas the tutorial check below runs as soon as loading finishes.
					UserDataManager.Character.Party = party;
					foreach (var member in otherCharacters)
					{
						this.JoinParty(member);
					}
				});

				if (party.Character.Any(p => p.IsPartyMember))
				{
					TutorialUtility.ShowTutorial(TutorialType.PartyNPC);
				}
			});
		}

		private void JoinParty(Character character)
		{
			character.TalkPhrase(PhraseType.InviteParty);
			UserDataManager.Scene.AddOrUpdate(character);
			DependencyUtility.Current.ShowAutoClosableDetailViewTaskAsync(character);
		}

		private void AcceptFriend(Character character)
		{
			if (character != null)
			{
				UserDataManager.MainView.LogView.AddMessage(string.Format("{0}とフレンドになりました。", character.Name), null);
			}
			// FirstOrDefault leaves state untouched when no friend entry matches the sender.
			var friend = UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(p => p.PlayerCharacterTarget.Id == this.Message.FromCharacterId).FirstOrDefault();
			if (friend != null)
			{
				friend.FriendState = FriendState.None;
			}
		}

		private void AcceptTrade(Character character)
		{
			UserDataManager.MainView.LogView.AddMessage("トレードが成立しました。", null);
			// Commits whatever trade TradeManager tracks for the sender.
			UserDataManager.TradeManager.Get(this.Message.FromCharacterId).Commit();
		}
	}
}

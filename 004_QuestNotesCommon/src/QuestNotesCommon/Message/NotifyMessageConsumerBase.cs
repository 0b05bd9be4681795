/*
 * Reacts to notices from other characters by updating their flags and the related views, dropping
 * any notice whose sender is not in the character container. Action and Reaction set or clear a
 * flag and show the tag when set. Write tracks typing either on the character, for board and party
 * logs, or on the matching attendee of a separate log view, resetting it after ten seconds.
 * Navigate clears the sender's action items and records its navigation request.
 */
namespace QuestNotesCommon.Message
{
	using System;
	using System.Linq;
	using QuestNotesCommon.DataContainer;
	using QuestNotesCommon.Dependency;
	using QuestNotesCommon.Extend;
	using QuestNotesCommon.Manager;
	using QuestNotesCommon.Model.Board;
	using QuestNotesCommon.Model.Entity;
	using QuestNotesCommon.Utility;
	using QuestNotesCommon.View;

	[ConsumerType(typeof(NotifyMessage))]
	public class NotifyCallbackMessageConsumer : MessageConsumerBase<NotifyMessage>
	{
		public override void Invoke()
		{
			var character = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);
			if (character == null)
			{
				return;
			}

			if (this.Message.NotifyType == NotifyType.Action)
			{
				character.IsSetAction = !this.Message.IsCancel;
				if (character.IsSetAction)
				{
					UserDataManager.MainView.ShowCharacterTag(character);
				}
			}
			else if (this.Message.NotifyType == NotifyType.Reaction)
			{
				character.IsSetReaction = !this.Message.IsCancel;
				if (character.IsSetReaction)
				{
					UserDataManager.MainView.ShowCharacterTag(character);
				}
			}
			else if (this.Message.NotifyType == NotifyType.Write)
			{
				// Typing notices from blocked characters are ignored.
				if (BlockChecker.IsBlocked(character.Id))
				{
					return;
				}

				if (this.Message.BroadcastType == BroadcastType.Board || this.Message.BroadcastType == BroadcastType.Party)
				{
					character.IsWriting = !this.Message.IsCancel;
					if (character.IsWriting)
					{
						UserDataManager.MainView.ShowCharacterTag(character);
					}

					if (character.IsWriting)
					{
						// Each set starts its own ten-second timer that sets the flag back to
						// false; a later notice does not cancel an earlier timer.
						UserDataManager.AsyncContext.Delay(TimeSpan.FromSeconds(10.0)).ContinueWithOnDispatcher(p =>
						{
							character.IsWriting = false;
						});
					}

					// The log view's writing status is refreshed on both set and cancel.
					UserDataManager.MainView.GetLogView(this.Message.BroadcastType).ViewModel.UpdateWritingStatus();
				}
				else
				{
					// For other broadcast types, the current character's own notices are skipped,
					// and nothing happens if no log view exists for this type and sender.
					if (this.Message.FromCharacterId == UserDataManager.Character.Id)
					{
						return;
					}

					ILogView view = UserDataManager.MainView.GetLogView(this.Message.BroadcastType, character.Id);
					if (view == null)
					{
						return;
					}

					var attendee = view.ViewModel.Attendees.Where(p => p.CharacterId == character.Id).FirstOrDefault();
					if (attendee != null)
					{
						attendee.IsWriting = !this.Message.IsCancel;
						if (attendee.IsWriting)
						{
							UserDataManager.AsyncContext.Delay(TimeSpan.FromSeconds(10.0)).ContinueWithOnDispatcher(p =>
							{
								attendee.IsWriting = false;
							});
						}
					}
				}
			}
			else if (this.Message.NotifyType == NotifyType.Navigate)
			{
				// Action items are removed for every sender, the current character included, but
				// navigation updates apply only to others.
				UserDataManager.ActionManager.RemoveActionItemListByCharacterId(this.Message.FromCharacterId, true);
				if (character.Id != UserDataManager.Character.Id)
				{
					this.NotifyNavigate(character);
				}
			}
		}

		private void NotifyNavigate(Character character)
		{
			// The sender's event in OtherEventContainer is ended first; an empty Value then clears
			// its navigation request.
			UserDataManager.EventManager.OtherEventContainer.End(this.Message.FromCharacterId);

			if (string.IsNullOrEmpty(this.Message.Value))
			{
				character.CharacterBase.PlayerCharacter.NavigateRequest = null;
			}
			else
			{
				character.CharacterBase.PlayerCharacter.NavigateRequest = this.Message.Value;

				// Paths are compared only while the current character is also requesting
				// navigation, and a log line is added when they differ.
				if (UserDataManager.Character.CharacterBase.PlayerCharacter.IsNavigateRequesting())
				{
					// 行き先が異なっていたら通知
					BoardNavigateRequest targetBoard = new BoardNavigateRequest(character.CharacterBase.PlayerCharacter.NavigateRequest);
					BoardNavigateRequest commonBoard = new BoardNavigateRequest(UserDataManager.Character.CharacterBase.PlayerCharacter.NavigateRequest);
					if (targetBoard.RequestPath != commonBoard.RequestPath)
					{
						UserDataManager.MainView.LogView.AddMessage(string.Format("{0}が違う行き先を希望しています。", character.Name), null);
					}
				}
			}
		}
	}
}

/*
 * Extends CreatePartyViewModel with a per-slot item list for binding. Every change to Characters
 * rebuilds CreatePartyViewItems, pairing each character with whether its slot is empty and how it
 * relates to the current user as a friend. It also maps a slot index to a role for quick search.
 * CreatePartyViewItem raises change notifications for both FriendState and the CanInviteFriend
 * value derived from it.
 */
using System;
using System.Linq;
using QuestNotesCommon.ViewModel;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using System.Collections.ObjectModel;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;

namespace QuestNotesClientHtml.View.Main.Window.Party
{
    public class CreatePartyWindowViewModel : CreatePartyViewModel
    {
        [Bindable]
        public ObservableCollection<CreatePartyViewItem> CreatePartyViewItems { get; set; }

        public CreatePartyWindowViewModel()
        {
            this.CreatePartyViewItems = new ObservableCollection<CreatePartyViewItem>();
            this.Characters.CollectionChanged += Characters_CollectionChanged;
        }

        private void Characters_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The list is rebuilt from scratch on any change, so item objects are replaced, and so
            // is any state set on them, such as a FriendState set to Inviting, which gets
            // recomputed.
            this.CreatePartyViewItems.Clear();
            foreach (var characterBase in this.Characters)
            {
                var item = new CreatePartyViewItem();
                item.CharacterBase = characterBase;
                if (characterBase != null)
                {
                    item.FriendState = this.GetFriendState(characterBase);
                }
                // A null or empty Id marks an unfilled slot.
                item.IsEmptySlot = String.IsNullOrEmpty(characterBase.Id);
                this.CreatePartyViewItems.Add(item);
            }
        }

        public Task AddSearchedCharacter(Int32 index)
        {
            var item = this.CreatePartyViewItems[index];
            var query = new CharacterSearchQuery();
            // The search is limited by the current character's nearest check point and by the
            // minimum findable level for its actual level.
            query.SyncTo = Level.GetNearestCheckPoint(UserDataManager.Character);
            query.Level = Level.GetFindPlayerMin(UserDataManager.Character.GetActualLevel());
            // Index 0 picks the second RoleType value in ascending underlying-value order, index 1
            // the third, and so on, so the first value is always skipped; an index past the end
            // makes ElementAt throw.
            var role = Enum.GetValues(typeof(RoleType)).OfType<RoleType>().ElementAt(index + 1);
            query.Role = role.ToString();
            return this.AddSearchedCharacter(query);
        }

        private CreatePartyFriendState GetFriendState(CharacterBase characterBase)
        {
            // A character whose Id starts with the user's Id plus "@" belongs to this user and
            // counts as Own before any friend lookup.
            if (!String.IsNullOrEmpty(characterBase.Id)
                && characterBase.Id.StartsWith(UserDataManager.UserId + "@"))
            {
                return CreatePartyFriendState.Own;
            }
            // The first friend record targeting this Id decides: Accepted gives Friend, Waiting
            // gives Invited, Requesting gives Inviting; any other state, or no record, gives Not.
            var friend = UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend.Where(
                p => p.PlayerCharacterTarget.Id == characterBase.Id).FirstOrDefault();
            if (friend != null)
            {
                if (friend.FriendState == FriendState.Accepted)
                {
                    return CreatePartyFriendState.Friend;
                }
                else if (friend.FriendState == FriendState.Waiting)
                {
                    return CreatePartyFriendState.Invited;
                }
                else if (friend.FriendState == FriendState.Requesting)
                {
                    return CreatePartyFriendState.Inviting;
                }
            }

            return CreatePartyFriendState.Not;
        }

    }

    public class CreatePartyViewItem : StructuralObjectBase
    {
        private CreatePartyFriendState _friendState;

        [Bindable]
        public CharacterBase CharacterBase { get; set; }

        [Bindable]
        public Boolean IsEmptySlot { get; set; }

        [Bindable]
        public CreatePartyFriendState FriendState
        {
            get
            {
                return this._friendState;
            }
            set
            {
                if (this._friendState != value)
                {
                    this._friendState = value;
                    // CanInviteFriend depends on FriendState, so both notifications are raised,
                    // and only when the value actually changes.
                    this.RaisePropertyChanged("FriendState".With());
                    this.RaisePropertyChanged("CanInviteFriend".With());
                }
            }
        }

        [Bindable]
        public Boolean CanInviteFriend
        {
            // True only for a filled slot whose player character Id lacks the user's prefix and
            // whose state is Not.
            get
            {
                if (String.IsNullOrEmpty(this.CharacterBase.Id))
                {
                    return false;
                }
                if (this.CharacterBase.PlayerCharacter.Id.StartsWith(UserDataManager.UserId + "@"))
                {
                    return false;
                }
                return this.FriendState == CreatePartyFriendState.Not;
            }
            set
            {
            }
        }
    }
}

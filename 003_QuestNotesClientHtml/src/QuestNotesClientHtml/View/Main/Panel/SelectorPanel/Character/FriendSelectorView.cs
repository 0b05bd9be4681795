/*
 * Two selector sources over the player character's friend list. FriendSelectorViewModel lists the
 * friend records themselves and binds them to the list. FriendCharacterSelectorViewModel turns
 * confirmed friends who are player characters into Character entries and adds them once without
 * binding.
 */
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.DataContainer;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using QuestNotesCommon;


namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character
{
    public class FriendSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.CharacterFriend>
    {
        public override Task Load()
        {
            this.Items.Clear();
            // Bound to the friend collection, then filled with its current entries.
            this.BindCollection(UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend);

            foreach (var item in UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend)
            {
                this.Items.Add(item);
            }

            return null;
        }
    }

    public class FriendCharacterSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.Character>
    {
        public override Task Load()
        {
            this.Items.Clear();

            // Keeps only confirmed friendships whose target is a player character, and looks each
            // one up in the character container by id. A pending friend request is skipped.
            var friends = from f in UserDataManager.Character.CharacterBase.PlayerCharacter.CharacterFriend
                          where f.FriendState == FriendState.Confirmed
                          where f.PlayerCharacterTarget.CharacterBase.IsPlayerCharacter
                          select DataContainerManager.CharacterContainer.Get(f.PlayerCharacterTarget.Id);

            // The query is lazy and runs only here, during enumeration.
            foreach (var item in friends)
            {
                this.Items.Add(item);
            }

            return null;
        }

    }
}

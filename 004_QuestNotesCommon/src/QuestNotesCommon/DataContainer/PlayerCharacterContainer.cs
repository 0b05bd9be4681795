/*
 * Caches player characters loaded from the server. Set prepares each one by refreshing its message
 * and removing a leading "$" from friend names. It also hooks the character's property changes so
 * that a navigate request stops that player's board on the dispatcher.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    public class PlayerCharacterContainer : DataContainerBase<PlayerCharacter>
    {
        #region function
        public override Task<PlayerCharacter> GetOrLoadAsync(string id)
        {
            PlayerCharacter playerCharacter = this.Get(id);

            if (playerCharacter != null)
                return playerCharacter.AsTask();

            // There is no local database step: missing players are requested from the server, and
            // Load merges concurrent requests.
            return this.Load(id, () => UserDataManager.QuestNotesClient.GetPlayerCharacterTaskAsync(id));
        }

        public override Task<PlayerCharacter> Set(PlayerCharacter playerCharacter)
        {
            playerCharacter.RefreshMessage();
            ReplaceCharacterFriendName(playerCharacter);

            // Removing the handler before adding it keeps a single subscription when the same
            // object is set again.
            playerCharacter.PropertyChanged -= playerCharacter_PropertyChanged;
            playerCharacter.PropertyChanged += playerCharacter_PropertyChanged;


            this.Add(playerCharacter);

            return playerCharacter.AsTask();
        }

        private void playerCharacter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only NavigateRequest changes are handled; all other property changes are ignored.
            if (e.IsPropertyOf(Capitalize.With("NavigateRequest")))
            {
                var playerCharacter = sender as PlayerCharacter;
                UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                {
                    //遭遇したプレイヤーのボードを止せて見えないようにする。
                    var encountPlayer = DataContainerManager.CharacterContainer.Get(playerCharacter.Id);
                    // Looks for the Character cached under the player's id; if none is cached,
                    // nothing happens.
                    if (encountPlayer != null)
                    {
                        // Stop(false) is called only when a board object exists, while the notify
                        // and visibility refreshes run either way.
                        if (encountPlayer.BoardObject != null)
                            encountPlayer.BoardObject.Stop(false);
                        encountPlayer.RefreshNotify();
                        encountPlayer.RefreshVisibleState();

                    }
                });
            }
        }
        #endregion
        #region replace
        private void ReplaceCharacterFriendName(PlayerCharacter playerCharacter)
        {
            // A player without a friend list is left unchanged.
            if (playerCharacter.CharacterFriend == null)
                return;
            foreach (var friend in playerCharacter.CharacterFriend)
            {
                var characterBase = friend.PlayerCharacterTarget.CharacterBase;
                // Only one leading "$" is removed: "$Alice" becomes "Alice" and "$$Bob" becomes
                // "$Bob". Other names are left alone.
                if (characterBase.Name.StartsWith("$"))
                {
                    characterBase.Name = characterBase.Name.Remove(0, "$".Length);
                }
            }
        }
        #endregion
    }
}

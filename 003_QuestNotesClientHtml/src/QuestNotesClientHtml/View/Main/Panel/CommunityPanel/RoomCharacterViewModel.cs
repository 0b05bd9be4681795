/*
 * Selector view model that lists the characters in the player's current room, with "開く" as the
 * text of its select button. Load clears Items and, when the player is in a room, binds the room's
 * Characters collection and copies each character into Items. When the player is in no room, the
 * list stays empty.
 */
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Service;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore;
using QuestNotesCommon.View;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    /// <summary>
    /// ルームのViewModel
    /// </summary>
    public class RoomCharacterViewModel : SelectorViewModelBase<Character>
    {
        /// <summary>
        /// ルーム、ユーザーの読込タスク
        /// </summary>
        /// <returns></returns>
        public override Task Load()
        {
            // キャラクタ再設定
            Items.Clear();
            // Items has already been cleared, so leaving a room empties the list on the next Load.
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null)
            {
                // merge
                BindCollection(UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Characters);
                foreach (var character in UserDataManager.Character.CharacterBase.PlayerCharacter.Room.Characters)
                {

                    Items.Add(character);
                }
            }
            return null;
        }

        public override string SelectButtonText
        {
            get { return "開く"; }
        }
    }
}

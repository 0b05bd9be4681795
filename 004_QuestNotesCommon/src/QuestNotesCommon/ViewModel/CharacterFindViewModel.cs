/*
 * Loads the user's other characters for display, fetching each one in parallel and filling a
 * bindable collection on the dispatcher. A newly created character can then replace the entry for
 * its slot.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// パーティーに加える自分の他のキャラクターを探すビューモデルです。
    /// キャラクターのいないスロットは名前のない CharacterBase(IDのみ)として並びます。
    /// </summary>
    public class CharacterFindViewModel : StructuralObjectBase
    {
        public CharacterFindViewModel()
        {
            this.Characters = new ObservableCollection<CharacterBase>();
        }

        /// <summary>
        /// 自分の他のキャラクター(スロット順)を取得します。
        /// </summary>
        [Bindable]
        public ObservableCollection<CharacterBase> Characters { get; private set; }

        /// <summary>
        /// 今のキャラクター以外のスロットのキャラクターを読み込みます。
        /// </summary>
        public Task Load()
        {
            // Requires UserDataManager.User and Character to be set. The current character's ID is
            // left out.
            var ids = UserDataManager.User.GetActualAvailableCharacterIds()
                .Where(id => id != UserDataManager.Character.Id)
                .ToList();
            // ToList starts every fetch exactly once and keeps the tasks, so the results read
            // below belong to the same requests and stay in ID order.
            var tasks = ids.Select(id => UserDataManager.QuestNotesClient.GetCharacterBaseTaskAsync(id)).ToList();

            return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithOnDispatcher(p =>
            {
                this.Characters.Clear();
                for (int i = 0; i < ids.Count; i++)
                {
                    // Clearing and refilling on the dispatcher keeps the slot order. A null fetch
                    // result becomes a placeholder that holds only the ID.
                    this.Characters.Add(tasks[i].Result ?? new CharacterBase { Id = ids[i] });
                }
            });
        }

        /// <summary>
        /// 空きスロットに作成したキャラクターで、同じIDの項目を置き換えます。
        /// </summary>
        /// <param name="characterBase">作成したキャラクター</param>
        public void ReplaceOwnCharacter(CharacterBase characterBase)
        {
            // Searches a copy of the list by ID. A match is replaced in place so its slot keeps
            // its position, and with no match the character is appended at the end.
            var index = this.Characters.ToList().FindIndex(p => p.Id == characterBase.Id);
            if (index < 0)
            {
                this.Characters.Add(characterBase);
            }
            else
            {
                this.Characters[index] = characterBase;
            }
        }
    }
}

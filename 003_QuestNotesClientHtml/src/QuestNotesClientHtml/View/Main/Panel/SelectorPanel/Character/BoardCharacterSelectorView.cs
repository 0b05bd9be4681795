/*
 * Selector source that lists the current character's board characters whose IsOriginal is true.
 * The list is bound to the board's collection with the same filter and filled with the current
 * matches, and the select button is hidden.
 */
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using QuestNotesCommon;


namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character
{
    public class BoardCharacterSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.Character>
    {
        public override Task Load()
        {
            // Clears first, so repeated loads do not duplicate rows.
            this.Items.Clear();
            this.BindCollection(UserDataManager.Character.Board.Character, c => c.IsOriginal);

            foreach (var item in UserDataManager.Character.Board.Character.Where(p=>p.IsOriginal))
            {
                this.Items.Add(item);
            }

            // Returns null instead of a task, so callers get nothing to wait on.
            return null;
        }

        public override bool IsSelectButtonVisible
        {
            get
            {
                return false;
            }
        }
    }
}

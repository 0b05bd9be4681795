/*
 * Selector source that lists the current party's characters and hides the select button. The list
 * stays empty when there is no party.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Entity;
using Newtonsoft.Json.Linq;


namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Character
{
    public class PartyCharacterSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.Character>
    {
        public override Task Load()
        {
            Items.Clear();
            // With no party, nothing is bound or added, so the list stays empty.
            if (UserDataManager.Character.Party != null)
            {

                this.BindCollection(UserDataManager.Character.Party.Character);
                foreach (var item in UserDataManager.Character.Party.Character)
                {
                    Items.Add(item);
                }
            }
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

/*
 * Client-side view model for character selection: adds a bindable observable list of characters to
 * the shared base view model, created empty in the constructor.
 */
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Model.Entity;
using System.Collections.ObjectModel;

namespace QuestNotesClientHtml.View.Entrance.CharacterSelect
{
    public class CharacterSelectViewModel : QuestNotesCommon.ViewModel.Entrance.CharacterSelectViewModel
    {
        [Bindable]
        public ObservableCollection<Character> Characters { get; set; }

        public CharacterSelectViewModel()
        {
            Characters = new ObservableCollection<Character>();
        }
    }
}

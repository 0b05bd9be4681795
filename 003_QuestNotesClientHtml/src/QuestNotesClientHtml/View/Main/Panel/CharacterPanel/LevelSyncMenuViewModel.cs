/*
 * View model for LevelSyncMenu; SyncList is the bindable list of strings shown as menu entries.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Json;
using System.Collections.ObjectModel;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
    public class LevelSyncMenuViewModel : StructuralObjectBase
    {
        [Bindable]
        public ObservableCollection<string> SyncList { get; set; }

    }
}

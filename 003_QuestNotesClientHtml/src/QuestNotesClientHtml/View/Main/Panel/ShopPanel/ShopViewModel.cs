/*
 * Holds the list of cart items for one shop tab. It is an observable collection, so the tab views
 * can recompute totals and move entries on every change.
 */
using System.Collections.ObjectModel;
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using System.Runtime.Serialization;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Panel.ShopPanel
{
    public class ShopViewModel
         : StructuralObjectBase
    {
        [DataMember()]
        public ObservableCollection<CharacterItem> Items { get; set; }

        public ShopViewModel()
        {
            // Created empty here, so the views can subscribe to it straight away.
            this.Items = new ObservableCollection<CharacterItem>();
        }
    }
}

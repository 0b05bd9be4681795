/*
 * Holds the will types chosen in the will setting view as a bindable collection, created empty and
 * appended to in selection order.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Model.Action;
using System.Collections.ObjectModel;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class WillSettingViewModel : StructuralObjectBase
    {
        [Bindable]
        public ObservableCollection<WillType> Wills { get; set; }

        public WillSettingViewModel()
        {
            this.Wills = new ObservableCollection<WillType>();
        }
    }
}

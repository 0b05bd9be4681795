/*
 * Subclass of OwnItemSelectorViewModel whose select button always shows one fixed label.
 */
using QuestNotesClientHtml.Extend;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;

namespace QuestNotesClientHtml.View.Main.Panel.RepositoryPanel
{
    public class RepositorySelectorViewModel
		: OwnItemSelectorViewModel
    {
        public override string SelectButtonText
        {
            get
            {
                return "預ける";
            }

            // Assignments are ignored, so the getter's fixed label is the only value this property
            // ever has.
            set
            {

            }
        }
    }
}

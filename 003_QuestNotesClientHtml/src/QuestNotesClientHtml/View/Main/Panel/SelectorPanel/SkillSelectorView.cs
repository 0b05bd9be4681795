/*
 * Selector for character skills, using the shared SelectorView markup resolved from this class's
 * namespace.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public class SkillSelectorView : SelectorView<QuestNotesCommon.Model.Entity.CharacterSkill>
	{
		public override string SourcePath
		{
			get { return GetType().Namespace + ".SelectorView.cshtml"; }
		}

	}
}

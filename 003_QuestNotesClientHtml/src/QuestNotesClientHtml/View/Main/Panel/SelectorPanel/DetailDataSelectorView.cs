/*
 * Selector for any IDetailData item, reusing the shared SelectorView markup resolved from this
 * namespace.
 */
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Interface;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public class DetailDataSelectorView : SelectorView<IDetailData>
	{

		public override string SourcePath
		{
			get { return GetType().Namespace + ".SelectorView.cshtml"; }
		}
	}
}

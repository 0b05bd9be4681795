/*
 * Hosts the configuration tabs and shows a tutorial matching the tab the user switches to. The
 * constructor adds four tab views in a fixed order, and the SelectionChanged handler relies on
 * that order by index.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon;
using QuestNotesCommon.Dependency;

namespace QuestNotesClientHtml.View.Main.Panel.ConfigPanel
{
	public class ConfigView : HtmlControlBase
	{
		private TabControl tabControl = null;
		public TabControl TabControl
		{
			get { return tabControl; }
		}

		public ConfigView()
		{
			this.InitializeComponent();
			
			// The order fixes the indexes: 0 is ConfigSystemView, 1 ConfigBasicView, 2
			// ConfigBlockView and 3 ConfigUserView.
			tabControl.AddTab(new ConfigSystemView(),"システム");
			tabControl.AddTab(new ConfigBasicView(),"基本");
			tabControl.AddTab(new ConfigBlockView(),"ブロック");
			tabControl.AddTab(new ConfigUserView(),"ユーザー");

			tabControl.SelectionChanged += tabControl_SelectionChanged;
		}

	
		private void tabControl_SelectionChanged(object sender, HtmlElementEventArgs e)
		{
			// Index 0 has no tutorial. Reordering the AddTab calls above would pair tutorials with
			// the wrong tabs.
			if(tabControl.SelectedIndex == 1)
			{
				QuestNotesCommon.Utility.TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.ConfigBasic);
			}
			else if(tabControl.SelectedIndex == 2)
			{
				QuestNotesCommon.Utility.TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.ConfigBlock);
			}
			else if(tabControl.SelectedIndex == 3)
			{
				QuestNotesCommon.Utility.TutorialUtility.ShowTutorial(QuestNotesCommon.Enums.TutorialType.ConfigUser);
			}
		}

		private void InitializeComponent()
		{
			this.tabControl = FindControl<TabControl>("tabControl");
		}
	}
}

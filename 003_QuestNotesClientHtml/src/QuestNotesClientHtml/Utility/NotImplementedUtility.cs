/*
 * Writes a fixed not-implemented message into the main view's log.
 */
using QuestNotesCommon.Manager;

namespace QuestNotesClientHtml.Utility
{
	public static class NotImplementedUtility
	{
		public static void ShowNotImpletedText()
		{
			UserDataManager.MainView.LogView.AddMessage("未実装です。", null);
		}
	}
}

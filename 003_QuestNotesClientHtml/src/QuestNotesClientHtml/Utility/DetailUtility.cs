/*
 * Shows and hides the layout root's detail preview, either from touch events bound to an element
 * or directly from a visibility flag.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.Utility
{
	public static class DetailUtility
	{
		public static void BindEvent(this HtmlElement element, IDetailData data)
		{
			element.TouchStarted += delegate(object s, PointerElementEventArgs e)
			{
				// A touch left of the screen's horizontal center passes isRight as true.
				var isRight = e.Point.X < Screen.Width/2.0;
				UserDataManager.GetLayoutRootView().ShowPreview(data, isRight);
			};
			element.TouchEnded += delegate
			{
				UserDataManager.GetLayoutRootView().HidePreview();
			};
		}

		public static void ChangeVisiblity(this IDetailData data, bool isVisible, bool isRight = false)
		{
			if (isVisible)
			{
				// A null item is ignored only when showing, because hiding needs no data.
				if (data == null)
				{
					return;
				}
				UserDataManager.GetLayoutRootView().ShowPreview(data, isRight);
				return;
			}
			UserDataManager.GetLayoutRootView().HidePreview();
		}
	}
}

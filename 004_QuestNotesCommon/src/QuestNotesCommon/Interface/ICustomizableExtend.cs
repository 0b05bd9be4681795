/*
 * Asks the user to confirm clearing an item's or skill's customization in a modal dialog. It then
 * sends a CustomizeMessage naming the target through the client.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.View;
using System;

namespace QuestNotesCommon.Interface
{
	public static class ICustomizableExtend
	{
		/// <summary>
		/// ユニーク化を解除します
		/// </summary>
		public static void ClearCustomizeData(this ICustomizable customizable)
		{
			var message = string.Format("[{0}]のユニーク化を解除してもよろしいですか？", customizable.Name);

			DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info, null).ContinueWithIfOnDispatcher(p =>
			{
				var customizeMessage = new CustomizeMessage();

				// Any customizable that is not a CharacterItem is reported as a skill.
				if (customizable is Model.Entity.CharacterItem)
				{
					customizeMessage.Type = CustomizeMessageType.Item;
				}
				else
				{
					customizeMessage.Type = CustomizeMessageType.Skill;
				}

				customizeMessage.TargetId = customizable.Id;
				// Data is left null for this clearing request.
				customizeMessage.Data = null;
				UserDataManager.QuestNotesClient.SendMessage(customizeMessage, false);
			});
		}
	}
}

/*
 * Shows a dialogue line either directly or through progress synchronization. In the notify role,
 * Run picks a line with GetTalkData. When progress must be reported, Run sends the choice as
 * "index:::speakerId" through SendGoNextMessage, and CallNext later parses it, restores the line
 * and the "__target" variable, and shows the message. Without reporting, Run shows the message
 * directly, or completes when no line applies.
 */
using System;
using System.Threading.Tasks;
using QuestNotesCommon;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Target;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Command
{
	/// <summary>
	/// セリフ表示命令。
	/// </summary>
	public abstract class TalkMessageCommandConsumer : MessageCommandConsumer<TalkMessageCommand>, IAsyncCommandConsumer, IMultiCallCommandConsumer
	{
		/// <summary>
		/// Holds the dispatcher task that runs Run, exposed as InvokingTask.
		/// </summary>
		private Task _runTask;
		const string TalkValueSeparator = ":::";
		private TalkData _selectedTalk;

		public override Task<bool> Invoke(EventInvoker eventInvoker)
		{
			base.Invoke(eventInvoker);
			this._runTask = UserDataManager.AsyncContext.DispatcherBeginInvoke (Run, eventInvoker);
			return TaskSource.Task;
		}

		private void Run(EventInvoker eventInvoker)
		{
			if (eventInvoker.IsInNotifyRole())
			{
				this._selectedTalk = Command.GetTalkData(eventInvoker);
				if (eventInvoker.IsRequireProgressNotify(false))
				{
					this.SendSelectedTalker();
				}
				else
				{
					if (_selectedTalk != null)
					{
						UserDataManager.AsyncContext.DispatcherBeginInvoke (ShowMessage, eventInvoker);
					}
					else
					{
						this.TaskSource.SetResult (true);
					}
				}
			}
		}

		private void SendSelectedTalker()
		{
			string value = null;
			if (_selectedTalk != null)
			{
				// The index into TalkDatas lets the receiving side pick the same entry. When
				// nothing was selected, value stays null.
				var index = Command.TalkDatas.IndexOf(_selectedTalk);
				value = string.Format("{0}{1}{2}", 
				                      index, 
				                      TalkValueSeparator, 
				                      this.Invoker.VariableContainer.Get(TalkMessageCommand.ResultContainerVariableId));
			}
			this.SendGoNextMessage(value);
		}

		public override void  CallNext(EventProgress progress)
		{
			// A value such as "2:::c7" selects TalkDatas[2] and sets the speaker to "c7". An empty
			// value means no line, so any open viewer is broken and the task completes.
			if (!string.IsNullOrEmpty(progress.Value))
			{
				// Splitting with None keeps empty parts; argments[1] exists only if the separator
				// is present.
				var argments = progress.Value.Split(new string[]{ TalkValueSeparator}, StringSplitOptions.None);
				var index = int.Parse(argments[0]);
				var resultId = argments[1];
				_selectedTalk = Command.TalkDatas[index];
				this.Invoker.VariableContainer.Set(TalkMessageCommand.ResultContainerVariableId, resultId, false);
				UserDataManager.AsyncContext.DispatcherBeginInvoke (ShowMessage, this.Invoker);
			}
			else
			{
				if (Viewer != null)
				{
					Viewer.Break();
				}
				TaskSource.TrySetResult(true);
			}
		}

		public override string GetContenxt()
		{
			// Relies on _selectedTalk having been set by Run or CallNext, and puts the speaker's
			// name above the line's content.
			return TextUtility.ReplaceAllSpecialText("\\character[%__target].Name " + Environment.NewLine + this._selectedTalk.Content, this.Invoker);
		}

		public override string GetThumbnail()
		{
			return TextUtility.ReplaceAllSpecialText("\\character[%__target].FaceImage", this.Invoker);
		}

		public Task InvokingTask
		{
			get
			{
				return _runTask;
			}
		}
	}
}

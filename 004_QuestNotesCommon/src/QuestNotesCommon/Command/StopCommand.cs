/*
 * Stops a board object's movement. The consumer's Run is queued on the dispatcher and works only
 * in the notify role. It picks the target ID, calls Stop(true) on the matching board object, and
 * calls OperaterGoNext once that stop task finishes.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;


namespace QuestNotesCommon.Command
{
	using CategoryAttribute = QuestNotesCommon.Attribute.CategoryAttribute;
	using DescriptionAttribute = QuestNotesCommon.Attribute.DescriptionAttribute;
	[Header("オブジェクトの移動キャンセル")]
	[Description("移動をキャンセルします。")]
	[Category("オブジェクト")]
	public class StopCommand : CommandBase
	{
		/// <summary>
		/// 移動する対象を取得／設定する。
		/// </summary>
		[Header("対象ID")]
		[Description("移動させるオブジェクトのIDを指定します。")]
		[CommandControlMember(CommandControlMemberType.BoardObject)]
		public VariableProperty<string> TargetCharacterId
		{
			get;
			set;
		}

		public override string ToString()
		{
			// The listing shows only the command name; the target is not included.
			return string.Format("[{0}]　", this.Name);
		}

		public StopCommand()
		{
			TargetCharacterId = "";
		}

	}



	[ConsumerType(typeof(StopCommand))]
	public class StopCommandConsumer : CommandConsumerBase<StopCommand>
	{
		public override Task<bool> Invoke(EventInvoker eventInvoker)
		{
			base.Invoke(eventInvoker);
			UserDataManager.AsyncContext.DispatcherBeginInvoke (Run, eventInvoker);
			return TaskSource.Task;
		}

		private void Run(EventInvoker eventInvoker)
		{
			if (!eventInvoker.IsInNotifyRole())
			{
				return;
			}

			// get target character id.
			var id = UserDataManager.OperateContext.GetCharacter().Id;
			// The raw setting is checked for empty before GetActualValue is called, so only a
			// non-empty setting is resolved through the invoker.
			if (!string.IsNullOrEmpty((string)Command.TargetCharacterId))
			{
				id = Command.TargetCharacterId.GetActualValue(eventInvoker);
			}
			// Starts as TaskUtility.True so the continuation below runs in both branches.
			Task setTokenTask = TaskUtility.True;
			var boardObject = UserDataManager.Scene.GetBoardObject(id);
			if (boardObject == null)
			{
				// When the object is missing, the task source is completed and the error logged,
				// and OperaterGoNext is still reached through the continuation.
				TaskSource.TrySetResult(true);
				MasterUtility.AddLog("オブジェクトが見つかりません。", CommandLogType.Error);
			}
			else
			{
				setTokenTask = boardObject.Stop(true);
			}
			setTokenTask.ContinueWithHandled((Task p) =>
			{
				OperaterGoNext();
			});
		}
	}




}

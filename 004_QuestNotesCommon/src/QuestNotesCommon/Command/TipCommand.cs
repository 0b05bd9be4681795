/*
 * Places or removes a tip at an X,Y position. TipCommand holds the coordinates and the delete
 * flag. In the notify role, the consumer's Run builds a Tip, sends it to the client in a
 * TipMessage, and adds the same instance to the local scene.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Message;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;

using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Command
{
	using Validation = QuestNotesCommon.Attribute.Validation;
	/// <summary>
	/// チップの配置や削除を行います。
	/// </summary>
	[Header("チップの操作")]
	[Description("チップの配置や削除をします。")]
	[Category("ボード")]
	[Shared]
	[RequiredAPI]
	public class TipCommand : CommandBase, ILocationCommand
	{
		/// <summary>
		/// X座標を取得または設定します。
		/// </summary>
		/// <value>The location x.</value>
		[Header("X")]
		[Description("変更先のX座標を設定します。")]
		[Validation.Required()]
		[CommandControlMember(CommandControlMemberType.Number)]
		public VariableProperty<int> LocationX
		{
			get;
			set;
		}

		/// <summary>
		/// Y座標を取得または設定します。
		/// </summary>
		/// <value>The location y.</value>
		[Header("Y")]
		[Description("変更先のY座標を設定します。")]
		[Validation.Required()]
		[CommandControlMember(CommandControlMemberType.Number)]
		public VariableProperty<int> LocationY
		{
			get;
			set;
		}

		/// <summary>
		/// 削除するかを取得または設定します。
		/// </summary>
		/// <value><c>true</c> if is delete; otherwise, <c>false</c>.</value>
		[Header("削除")]
		[Description("チップを削除するか作成するかを設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
		public bool IsDeleted
		{
			get;
			set;
		}

		/// <summary>
		/// Both coordinates start at 0; IsDeleted defaults to false, which means create.
		/// </summary>
		public TipCommand()
		{
			LocationX = 0;
			LocationY = 0;
		}

		/// <summary>
		/// Shows the create or delete label with the coordinates.
		/// </summary>
		public override string ToString()
		{
			string deleteString = "作成";
			if (IsDeleted)
			{
				deleteString = "削除";
			}
			return string.Format("[{0}] {1} 位置：{2},{3}  ",
								Name,
								deleteString,
								LocationX,
								LocationY
							);
		}
	}

	/// <summary>
	/// チップの配置や削除を行います。
	/// </summary>
	[ConsumerType(typeof(TipCommand))]
	public class TipCommandConsumer : CommandConsumerBase<TipCommand>
	{
		public override Task<bool> Invoke(Model.Event.EventInvoker eventInvoker)
		{
			base.Invoke(eventInvoker);
			UserDataManager.AsyncContext.DispatcherBeginInvoke (Run, eventInvoker);
			return null;
		}

		private void Run(Model.Event.EventInvoker eventInvoker)
		{
			if (eventInvoker.IsInNotifyRole())
			{
				// チップを生成
				var tip = CreateTip(eventInvoker);

				// チップを作成する。
				var message = new TipMessage();
				message.Tip = tip;
				UserDataManager.QuestNotesClient.SendMessage(message, false);
				// The same Tip instance is added to the scene after it is sent, and a deletion
				// goes through AddTip too, with IsDelete set.
				UserDataManager.Scene.AddTip(message.Tip);
			}
		}

		/// <summary>
		/// チップを作成する。
		/// </summary>
		/// <returns>The tip.</returns>
		/// <param name="eventInvoker">Event invoker.</param>
		private Tip CreateTip(Model.Event.EventInvoker eventInvoker)
		{
			var tip = new Tip();
			// The position comes from the command's GetLocation for this invoker, and the delete
			// flag is copied unchanged.
			tip.Location = Command.GetLocation(eventInvoker);
			tip.IsDelete = Command.IsDeleted;
			return tip;
		}
	}
}

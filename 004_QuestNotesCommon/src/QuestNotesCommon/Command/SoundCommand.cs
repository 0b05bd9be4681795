/*
 * Plays, pauses, stops or mutes a sound channel chosen by MediaId. Invoke queues Run on the
 * dispatcher and returns the task source. Run refuses the "__system" channel for every operation.
 * For Play, Run resolves the file path, records it on the board for the "default" and "active"
 * channels, and then starts playback through SoundManager. WaitsLoading decides whether the
 * command's task follows the play task or completes at once.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Media;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.Command
{
	using CategoryAttribute = QuestNotesCommon.Attribute.CategoryAttribute;
	using DescriptionAttribute = QuestNotesCommon.Attribute.DescriptionAttribute;
	/// <summary>
	/// サウンドを操作するコマンド
	/// </summary>
	[Header("サウンドの操作")]
	[Description("サウンドに関する操作を行います。")]
	[Shared]
	[Category("ボード")]
	[RequiredAPI]
	public class SoundCommand : CommandBase
	{
		public override CommandInvokeType CommandInvokerType
		{
			//　activeの場合はキャラクターのActiveSoundの操作になるため。
			get
			{
				// Only "default" and "active" write the character's board state in
				// SendBoardMessage, so they need OwnWithQuest; every other ID returns Own.
				if (MediaId == "default" || MediaId == "active")
				{
					return CommandInvokeType.OwnWithQuest;
				}
				return CommandInvokeType.Own;
			}
		}
		/// <summary>
		/// 再生させる音声ファイルのパスを取得または設定します。
		/// </summary>
		[Header("ファイル")]
		[Description("再生する音声ファイルを選択します。")]
		[CommandControlMember (CommandControlMemberType.None)]
		[Resource(ResourceType.Sound)]
		public VariableProperty<string> FilePath
		{
			get;set;
		}
		/// <summary>
		/// 操作する音声IDを取得または設定する
		/// </summary>
		[Header("サウンドID")]
		[Description("操作するサウンドのIDを指定します。")]
		public string MediaId
		{
			get;
			set;
		}
		/// <summary>
		/// ループ再生にするかどうか。
		/// </summary>
		[Header("ループ再生")]
		[Description("ループ再生するかどうかを設定します。")]
		public bool IsRepeat
		{
			get;
			set;
		}
		/// <summary>
		/// 操作の種類を取得または設定します。
		/// </summary>
		[Header("操作")]
		[Description("操作する内容を選択します。")]
		public SoundOperation OperationType
		{
			get;
			set;
		}
		/// <summary>
		/// 音量を取得または設定します。
		/// </summary>
		[Header("音量")]
		[Description("音量を設定します。")]
		public double Volume
		{
			get;
			set;
		}

		/// <summary>
		/// ロード時に待機するかどうかを設定または取得します。
		/// </summary>
		[Header("ローディング待機")]
		[Description("ロードが終了するまでイベントを停止するかどうかを設定します。")]
		public bool WaitsLoading
		{
			get;
			set;
		}

		/// <summary>
		/// Defaults target the "default" channel at volume 1, played once, with the event waiting
		/// for loading.
		/// </summary>
		public SoundCommand()
		{
			FilePath = "";
			MediaId = "default";
			Volume = 1;
			IsRepeat = false;
			OperationType = SoundOperation.Play;
			WaitsLoading = true;
		}



		public override string ToString()
		{
			// Only Play shows the file, because the other operations never read FilePath.
			if (OperationType == SoundOperation.Play)
			{
				return string.Format("[{0}]ID：{1} 操作:{2} ファイル：{3} ",
								this.Name,
								MediaId,
								OperationType.GetText(),
								FilePath.Value.RemoveIf(30));
			}
			else
			{
				return string.Format("[{0}]ID：{1} 操作:{2} ",
								this.Name,
								MediaId,
								OperationType.GetText());
			}
		}
	}

	[ConsumerType(typeof(SoundCommand))]
	public class SoundCommandConsumer : CommandConsumerBase<SoundCommand>
	{
		public override Task<bool> Invoke(EventInvoker eventInvoker)
		{
			base.Invoke(eventInvoker);
			UserDataManager.AsyncContext.DispatcherBeginInvoke (Run, eventInvoker);
			return TaskSource.Task;
		}

		private void Run(EventInvoker eventInvoker)
		{
			// This check comes before the operation switch, so pause, stop and mute on "__system"
			// are refused too, and the task still completes with true.
			if (this.Command.MediaId == "__system")
			{
				MasterUtility.AddLog("システムBGMは変更できません。", CommandLogType.Error);
				TaskSource.TrySetResult(true);
				return;
			}
			if (this.Command.OperationType == SoundOperation.Play)
			{
				var actualFilePath = this.Command.FilePath.GetActualValue(eventInvoker);
				// Play settles TaskSource itself, possibly after loading, so Run returns here
				// without setting it.
				Play(eventInvoker, actualFilePath);
				return;
			}
			// An OperationType outside these branches just completes the task below.
			if (this.Command.OperationType == SoundOperation.Pause)
			{
				UserDataManager.SoundManager.Pause(this.Command.MediaId);
			}
			else if (this.Command.OperationType == SoundOperation.Stop)
			{
				UserDataManager.SoundManager.Stop(this.Command.MediaId);
			}
			else if (this.Command.OperationType == SoundOperation.Mute)
			{
				UserDataManager.SoundManager.Mute(this.Command.MediaId);
			}
			TaskSource.TrySetResult(true);
		}

		private void Play(EventInvoker eventInvoker, string filePath)
		{
			// The board update runs before the empty-path check. An empty path is therefore also
			// stored and broadcast, while the channel is stopped.
			this.SendBoardMessage(eventInvoker, filePath);
			if (string.IsNullOrEmpty(filePath))
			{
				UserDataManager.SoundManager.Stop(this.Command.MediaId);
				TaskSource.TrySetResult(true);
				return;
			}
			// With WaitsLoading, the play task is linked to TaskSource through PassThrough.
			// Without it, TaskSource completes immediately and playback continues on its own.
			if (this.Command.WaitsLoading)
			{
				UserDataManager.SoundManager.Play(filePath, this.Command.IsRepeat, this.Command.MediaId, this.Command.Volume, false).PassThrough(TaskSource); 
			}
			else
			{
				UserDataManager.SoundManager.Play(filePath, this.Command.IsRepeat, this.Command.MediaId, this.Command.Volume, false);
				TaskSource.TrySetResult(true);
			}
		}


		/// <summary>
		/// Only "default" and "active" are mirrored; any other MediaId sends nothing. The local
		/// Board value is assigned before its message is sent.
		/// </summary>
		private void SendBoardMessage(EventInvoker eventInvoker, string filePath)
		{
			if (!eventInvoker.IsInNotifyRole())
			{
				return;
			}
			if (this.Command.MediaId == "default")
			{
				UserDataManager.Character.Board.Sound = filePath;
				SendBoardMessage(eventInvoker, filePath, BoardMessageType.Sound);
			}
			if (this.Command.MediaId == "active")
			{
				UserDataManager.Character.Board.ActiveSound = filePath;
				SendBoardMessage(eventInvoker, filePath, BoardMessageType.ActiveSound);
			}

		}

		/// <summary>
		/// Builds a BoardMessage with the path as Value and the given type, and sends it to the
		/// client.
		/// </summary>
		private static void SendBoardMessage(EventInvoker eventInvoker, string filePath, BoardMessageType type)
		{
			if (eventInvoker.IsInNotifyRole())
			{
				var message = new BoardMessage();
				message.Value = filePath;
				message.Type = type;
				UserDataManager.QuestNotesClient.SendMessage(message, false);
			}
		}
	}
}

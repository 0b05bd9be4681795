/*
 * Applies a BoardMessage to the client by type, either resetting the board's initialize task,
 * playing Value as a sound tagged "default" or "active", or setting Value as the background image.
 * Types outside these four do nothing.
 */
namespace QuestNotesCommon.Message
{
	using System;
	using QuestNotesCommon.Dependency;
	using QuestNotesCommon.Manager;

	[ConsumerType(typeof(BoardMessage))]
	public class BoardMessageConsumer : MessageConsumerBase<BoardMessage>
	{
		public override void Invoke()
		{
			if (this.Message.Type == BoardMessageType.OwnerScenarioId)
			{
				UserDataManager.Character.Board.SetInitializeTask();
			}
			else if (this.Message.Type == BoardMessageType.Sound)
			{
				UserDataManager.SoundManager.Play(this.Message.Value, true, "default");
			}
			else if (this.Message.Type == BoardMessageType.ActiveSound)
			{
				UserDataManager.SoundManager.Play(this.Message.Value, true, "active");
			}
			else if (this.Message.Type == BoardMessageType.Image)
			{
				UserDataManager.MainView.SetBackgroundImage(this.Message.Value);
			}
		}
	}
}

/*
 * Handles received mail by logging the sender name from Mail.From, putting the mail at the front
 * of the user's list, then loading the sending character and showing a mail notification.
 */
namespace QuestNotesCommon.Message
{
	using QuestNotesCommon.DataContainer;
	using QuestNotesCommon.Dependency;
	using QuestNotesCommon.Extend;
	using QuestNotesCommon.Manager;

	[ConsumerType(typeof(SendMailMessage))]
	public class SendMailMessageConsumer : MessageConsumerBase<SendMailMessage>
	{
		public override void Invoke()
		{
			UserDataManager.MainView.LogView.AddMessage(string.Format("{0}からメールを受け取りました。", this.Message.Mail.From), null);
			UserDataManager.User.Mail.Insert(0, this.Message.Mail);
			// The notification waits for GetOrLoadAsync and passes its result as the character,
			// alongside the mail id and content.
			DataContainerManager.CharacterContainer.GetOrLoadAsync(this.Message.FromCharacterId).ContinueWithOnDispatcher(p => UserDataManager.MainView.NotifyView.NotifyViewModel.ShowMessage(
				this.Message.Mail.Id, View.NotifyIconType.Mail, p.Result, this.Message.Mail.Content));
		}
	}
}

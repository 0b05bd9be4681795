/*
 * Carries a trade offer of character item Ids and money. The consumer loads the items and sets
 * them, with the money, as the order on the sender's trade view model.
 */
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.ViewModel;
using QuestNotesCommon.View;
using QuestNotesCommon.Model.Entity;
using System.Threading.Tasks;
using System.Collections.Generic;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
	public class TradeMessage : CallbackMessageBase
	{
		[DataMember]
		public string TargeCharacterId
		{
			get;
			set;
		}

		[DataMember]
		public string[] CharacterItemIds
		{
			get;
			set;
		}

		/// <summary>
		/// Money carries a ValueRange(99999) validation attribute.
		/// </summary>
		[DataMember, ValueRange(99999)]
		public int Money
		{
			get;
			set;
		}
	}

	[ConsumerType(typeof(TradeMessage))]
	public class TradeMessageConsumer : MessageConsumerBase<TradeMessage>
	{
		public override void Invoke()
		{
			// A message is dropped when no trade view model is registered for its sender.
			var viewModel = UserDataManager.TradeManager.Get(this.Message.FromCharacterId);

			if (viewModel != null)
			{
				InvokeAsync(viewModel);
			}
		}

		private void InvokeAsync(TradeViewModel viewModel)
		{
			var tasks = new List<Task<CharacterItem>>();
			
			foreach (var id in this.Message.CharacterItemIds)
			{
				tasks.Add(DataContainerManager.CharacterItemContainer.GetOrLoadAsync(id));
			}

			UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithOnDispatcher(task =>
			{
				// Runs on the dispatcher after every load completes. Select over tasks keeps the
				// order of CharacterItemIds.
				viewModel.SetOrder(tasks.Select(p => p.Result), this.Message.Money);
			});
		}
	}
}

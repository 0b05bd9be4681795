/*
 * Connects the editor's item database view to both the shared server store and the scenario's own
 * items. Server adds first set the item container and update scenario items whose BaseItem is the
 * source's Id, then send a serialized Add message and return a task finished by the reply. Local
 * adds update scenario items whose LocalSourceId is the source's Id and message others only when
 * another player's character is in the scene. Queries keep only sharable items, search by Name and
 * group by the ItemType's label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.ViewModel.Editor.Database
{
    public class ItemDatabaseController : DatabaseControllerBase<Item>
    {
        public ItemDatabaseController()
        {

        }

        public override IEnumerable<IDetailData> LoadLocal()
        {
            return UserDataManager.ScenarioData.Items;
        }

        public override void Delete(IDetailData source)
        {
            SendDeleteMessage(source, DatabaseMessageType.Item);
        }
        public override void DeleteLocal(IDetailData source)
        {
            var data = source as Item;
            // Removes the first scenario item with the same Id; an unknown Id leaves the list as
            // it is.
            var item = UserDataManager.ScenarioData.Items.Where(p => p.Id == data.Id).FirstOrDefault();
            if (item != null)
                UserDataManager.ScenarioData.Items.Remove(item);
        }

        protected override Task<Item> AddServerData(Item source)
        {
            var message = CreateDatabaseMessage(source);
            message.IsLocal = false;

            // Local state is updated before sending, so it does not wait for the server's reply.
            DataContainer.DataContainerManager.ItemContainer.Set(source);
            //自分のCharacterItemにも適応させる
            UserDataManager.ScenarioData.UpdateItem(source, p => p.BaseItem == source.Id);

            var taskSource = new TaskCompletionSource<Item>();
            UserDataManager.QuestNotesClient.SendReplyMessage(message, (Item item) =>
                {
                    taskSource.SetResult(item);
                });
            return taskSource.Task;
        }
        protected override void AddLocalData(Item source)
        {
            UserDataManager.ScenarioData.UpdateItem(source, p => p.LocalSourceId == source.Id);


            if (UserDataManager.Scene.HasOtherPlayerCharacter())
            {
                var message = CreateDatabaseMessage(source);
                // The message comes from the same builder as server adds; only IsLocal differs,
                // and no reply callback is passed.
                message.IsLocal = true;

                UserDataManager.QuestNotesClient.SendReplyMessage(message);
            }
        }

        private DatabaseMessage CreateDatabaseMessage(Item sourcd)
        {
            var message = new DatabaseMessage()
                {
                    Id = sourcd.Id,
                    DataOperation = DataOperations.Add,
                    DatabaseMessageType = DatabaseMessageType.Item,
                };
            var serializedData = SerializeUtility.Serialize(sourcd);
            message.SerializedData = serializedData;

            return message;
        }

        protected override Simple.OData.Client.IClientWithCommand FilterBasic(Simple.OData.Client.IClientWithCommand<Item> query)
        {
            return query.FilterDeepEqual(Capitalize.With("IsSharable"), true);
        }

        protected override Simple.OData.Client.IClientWithCommand FilterSearch(Simple.OData.Client.IClientWithCommand<Item> query, string word)
        {
            // A null or empty word leaves the query unfiltered.
            if (!string.IsNullOrEmpty(word))
                return query.FilterContains(Capitalize.With("Name"), word);
            return query;
        }
        public override string Name
        {
            get { return "Item Database"; }

        }

        public override string GetGroupKey(IDetailData source)
        {
            return LabelAttribute.GetText((source as Item).ItemType);
        }
    }
}

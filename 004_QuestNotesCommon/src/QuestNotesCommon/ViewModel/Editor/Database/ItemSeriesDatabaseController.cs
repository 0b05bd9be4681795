/*
 * Lets the editor's database view work with ItemSeries records on the server only: IsVisibleLocal
 * is false, local loading yields an empty list, and adds are sent as serialized Add messages whose
 * reply completes the returned task. Searches match the Header field while grouping uses Name, and
 * deletion goes through the base SendDeleteMessage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel.Editor.Database;
using Simple.OData.Client;

namespace QuestNotesCommon.ViewModel.Editor.Database
{
    public class ItemSeriesDatabaseController : DatabaseControllerBase<ItemSeries>
    {
        #region privateメソッド
        /// <summary>
        /// Unlike the item and skill controllers, nothing local is updated here; the task completes
        /// only when the reply callback delivers the stored ItemSeries.
        /// </summary>
        protected override Task<ItemSeries> AddServerData(ItemSeries source)
        {
            var message = new DatabaseMessage();
            message.Id = source.Id;
            message.DataOperation = DataOperations.Add;
            message.DatabaseMessageType = DatabaseMessageType.ItemSeries;
            var serializedData = SerializeUtility.Serialize(source);
            message.SerializedData = serializedData;

            var taskSource = new TaskCompletionSource<ItemSeries>();
            UserDataManager.QuestNotesClient.SendReplyMessage(message, (ItemSeries itemSeries) =>
            {
                taskSource.SetResult(itemSeries);
            });
            return taskSource.Task;
        }
        protected override void AddLocalData(ItemSeries source)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region publicメソッド/プロパティ
        public override bool IsVisibleLocal
        {
            get
            {
                return false;
            }
        }
        public override string Name
        {
            get { return "ItemSeriesDatabase"; }

        }

        public override IEnumerable<Interface.IDetailData> LoadLocal()
        {
            return new List<IDetailData>();
        }
        protected override IClientWithCommand FilterSearch(IClientWithCommand<ItemSeries> query, string word)
        {
            // A null or empty word skips the Header filter and returns the query unchanged.
            if (!string.IsNullOrEmpty(word))
                return query.FilterContains(Capitalize.With("Header"), word);
            return query;
        }

        public override void Delete(IDetailData source)
        {
            SendDeleteMessage(source, DatabaseMessageType.ItemSeries);
        }
        public override void DeleteLocal(IDetailData source)
        {
            throw new NotImplementedException();
        }
        public override string GetGroupKey(IDetailData source)
        {
            // Grouping uses Name while search uses Header, so the two can differ for the same
            // record.
            return (source as ItemSeries).Name;
        }
        #endregion


    }
}

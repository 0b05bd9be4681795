/*
 * Lets the editor's database view work with Class records on the server only: IsVisibleLocal is
 * false, local loading returns an empty list, and adds go out as serialized DatabaseMessages whose
 * reply completes a task. Searches match on Name, deletion goes through the base
 * SendDeleteMessage, and records are grouped by their Name.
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
using Simple.OData.Client;

namespace QuestNotesCommon.ViewModel.Editor.Database
{
    public class ClassDatabaseController : DatabaseControllerBase<Class>
    {
        #region privateメソッド
        /// <summary>
        /// The returned task completes only when the reply callback runs, with the Class it
        /// delivers; the message carries the Add operation, the Class type tag and the serialized
        /// source.
        /// </summary>
        protected override Task<Class> AddServerData(Class source)
        {
            var message = new DatabaseMessage();
            message.Id = source.Id;
            message.DataOperation = DataOperations.Add;
            message.DatabaseMessageType = DatabaseMessageType.Class;
            var serializedData = SerializeUtility.Serialize(source);
            message.SerializedData = serializedData;

            var taskSource = new TaskCompletionSource<Class>();
            UserDataManager.QuestNotesClient.SendReplyMessage(message, (Class itemSeries) =>
                {
                    taskSource.SetResult(itemSeries);
                });
            return taskSource.Task;
        }
        protected override void AddLocalData(Class source)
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
            get { return "ClassDatabase"; }
        }

        /// <summary>
        /// No Class records are kept locally, so the local list is always empty.
        /// </summary>
        public override IEnumerable<Interface.IDetailData> LoadLocal()
        {
            return new List<IDetailData>();
        }
        protected override IClientWithCommand FilterSearch(IClientWithCommand<Class> query, string word)
        {
            // A null or empty word returns the query unfiltered.
            if (!string.IsNullOrEmpty(word))
                return query.FilterContains(Capitalize.With("Name"), word);
            return query;
        }

        public override void Delete(IDetailData source)
        {
            SendDeleteMessage(source, DatabaseMessageType.Class);
        }
        public override void DeleteLocal(IDetailData source)
        {
            throw new NotImplementedException();
        }
        public override string GetGroupKey(IDetailData source)
        {
            return (source as Class).Name;
        }
        #endregion
    }
}

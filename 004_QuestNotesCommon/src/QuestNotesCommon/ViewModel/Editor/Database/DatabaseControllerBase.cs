/*
 * Base class for the editor's database panes, each working on one data type T in two stores: the
 * shared server database and the scenario's local data. Search builds an OData query over T. It
 * hands the query to FilterBasic and then FilterSearch, and loads the result. Add sends the item
 * to the local store or the server according to the flag. Subclasses supply the name, the local
 * load, the deletes, the grouping and both add paths. SendDeleteMessage is a helper their Delete
 * implementations can use to tell the server about a removal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Service;
using Simple.OData.Client;

namespace QuestNotesCommon.ViewModel.Editor.Database
{
    /// <summary>
    /// エディターで共有データベース(サーバー)とシナリオ内(ローカル)のデータを検索・追加・削除するクラスの基底クラスです。
    /// </summary>
    /// <typeparam name="T">データの型</typeparam>
    public abstract class DatabaseControllerBase<T> where T : class, IDetailData
    {
        /// <summary>
        /// データベースの名前を取得します。
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// シナリオ内のデータを表示するかを取得します。
        /// </summary>
        public virtual bool IsVisibleLocal
        {
            // By default the scenario-local list is shown; a subclass overrides this to hide it.
            get { return true; }
        }

        /// <summary>
        /// シナリオ内のデータを取得します。
        /// </summary>
        public abstract IEnumerable<IDetailData> LoadLocal();

        /// <summary>
        /// 共有データベースからデータを削除します。
        /// </summary>
        public abstract void Delete(IDetailData source);

        /// <summary>
        /// シナリオ内のデータを削除します。
        /// </summary>
        public abstract void DeleteLocal(IDetailData source);

        /// <summary>
        /// 一覧でデータをまとめるグループのキーを取得します。
        /// </summary>
        public abstract string GetGroupKey(IDetailData source);

        /// <summary>
        /// 共有データベースを検索します。
        /// </summary>
        /// <param name="word">検索語、空ならすべて</param>
        public Task<List<T>> Search(string word)
        {
            // The query is passed to FilterBasic and then to FilterSearch, and only the value
            // FilterSearch returns is loaded. FilterBasic's return value is not kept here.
            var query = ODataClientFactory.Create().For<T>();
            this.FilterBasic(query);
            return this.FilterSearch(query, word).Load<T>();
        }

        /// <summary>
        /// データを追加します。
        /// </summary>
        /// <param name="source">データ</param>
        /// <param name="isLocal">シナリオ内に追加する場合はtrue、共有データベースに追加する場合はfalse</param>
        /// <returns>追加したデータ</returns>
        public Task<T> Add(T source, bool isLocal)
        {
            // A local add finishes at once. The same instance is returned in an already completed
            // task, with no server round trip. A server add returns whatever task AddServerData
            // yields.
            if (isLocal)
            {
                this.AddLocalData(source);
                return Task.FromResult(source);
            }
            return this.AddServerData(source);
        }

        /// <summary>
        /// 共有データベースにデータを追加します。
        /// </summary>
        protected abstract Task<T> AddServerData(T source);

        /// <summary>
        /// シナリオ内にデータを追加します。
        /// </summary>
        protected abstract void AddLocalData(T source);

        /// <summary>
        /// 共有データベースの検索に、常にかける条件を加えます。
        /// </summary>
        protected virtual IClientWithCommand FilterBasic(IClientWithCommand<T> query)
        {
            // By default no fixed condition is added.
            return query;
        }

        /// <summary>
        /// 共有データベースの検索に、検索語の条件を加えます。
        /// </summary>
        protected abstract IClientWithCommand FilterSearch(IClientWithCommand<T> query, string word);

        /// <summary>
        /// 共有データベースからの削除をサーバーに送ります。
        /// </summary>
        /// <param name="source">削除するデータ</param>
        /// <param name="type">データの種類</param>
        protected void SendDeleteMessage(IDetailData source, DatabaseMessageType type)
        {
            // The message carries only the item's Id, the Delete operation and the data type.
            // Nothing here waits for the server to confirm.
            var message = new DatabaseMessage
            {
                Id = source.Id,
                DataOperation = DataOperations.Delete,
                DatabaseMessageType = type,
            };
            UserDataManager.QuestNotesClient.SendMessage(message);
        }
    }
}

/*
 * Reads a query's results page by page, moving a skip offset forward by the page size on each
 * LoadNext call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Simple.OData.Client;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// ODataクエリの結果をページ単位で読み込むクラスです。
    /// </summary>
    /// <typeparam name="T">エンティティの型</typeparam>
    public class ODataPage<T>
    {
        private readonly IClientWithCommand<T> _query;
        private readonly int _countPerPage;
        private int _nextIndex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="query">クエリ</param>
        /// <param name="countPerPage">1ページの件数</param>
        public ODataPage(IClientWithCommand<T> query, int countPerPage)
        {
            this._query = query;
            this._countPerPage = countPerPage;
        }

        /// <summary>
        /// 次のページを読み込みます。最後のページの後は空のリストを返します。
        /// </summary>
        public Task<List<T>> LoadNext()
        {
            // The offset is claimed and advanced before the task starts, so back-to-back calls
            // request consecutive pages. For example, with 20 per page the skips are 0, 20 and 40.
            var skip = this._nextIndex;
            this._nextIndex += this._countPerPage;
            return PhoneGapSharpCore.Utility.TaskUtility.Run(() =>
            {
                // Locking the shared query keeps concurrent page loads from using it at the same
                // moment.
                lock (this._query)
                {
                    return this._query.Skip(skip).Top(this._countPerPage).FindEntries().ToList();
                }
            });
        }
    }
}

using System.Threading.Tasks;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.DataContainer
{
    /// <summary>
    /// IDでエンティティを保持するコンテナのインターフェース
    /// </summary>
    /// <typeparam name="T">エンティティの型</typeparam>
    public interface IDataContainer<T> where T : class, IEntity
    {
        /// <summary>
        /// 保持しているエンティティを取得します。ない場合はnullを返します。
        /// </summary>
        T Get(string id);

        /// <summary>
        /// 保持しているエンティティを取得します。ない場合はロードします。
        /// </summary>
        Task<T> GetOrLoadAsync(string id);

        /// <summary>
        /// エンティティを設定します。
        /// </summary>
        Task<T> Set(T value);

        /// <summary>
        /// エンティティを削除します。
        /// </summary>
        void Delete(string id);

        /// <summary>
        /// 保持しているエンティティをすべて削除します。
        /// </summary>
        void Clear();
    }
}

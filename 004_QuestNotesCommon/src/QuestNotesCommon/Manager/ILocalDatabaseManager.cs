using System.Threading.Tasks;

namespace QuestNotesCommon.Manager
{
    /// <summary>
    /// ローカルデータベースマネージャーのインターフェース
    /// </summary>
    public interface ILocalDatabaseManager
    {
        /// <summary>
        /// 値を取得する。
        /// </summary>
        /// <typeparam name="T">取得する型</typeparam>
        /// <param name="key">キー</param>
        /// <returns>値</returns>
        Task<T> Get<T>(string key);

        /// <summary>
        /// 値を設定する。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        void Set<T>(string key, T value);

        /// <summary>
        /// ローカルデータベースをクリアする。
        /// </summary>
        void Clear();
    }
}

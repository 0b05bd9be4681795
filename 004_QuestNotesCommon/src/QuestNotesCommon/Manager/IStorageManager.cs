namespace QuestNotesCommon.Manager
{
    /// <summary>
    /// ストレージマネージャーのインターフェース
    /// </summary>
    public interface IStorageManager
    {
        /// <summary>
        /// データを読み込む。
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>データ</returns>
        string Load(string key);

        /// <summary>
        /// データを保存する。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="data">データ</param>
        void Save(string key, string data);

        /// <summary>
        /// データを削除する。
        /// </summary>
        /// <param name="key">キー</param>
        void Delete(string key);

        /// <summary>
        /// データが存在するかどうかを判定する。
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>存在すれば、true そうでなければ、false</returns>
        bool Contains(string key);
    }
}

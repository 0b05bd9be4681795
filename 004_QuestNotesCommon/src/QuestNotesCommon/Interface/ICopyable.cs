namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 複製可能なオブジェクトのインターフェース
    /// </summary>
    public interface ICopyable<T>
    {
        /// <summary>
        /// 複製オブジェクトを取得する。
        /// </summary>
        /// <returns>複製オブジェクト</returns>
        T Copy();
    }
}

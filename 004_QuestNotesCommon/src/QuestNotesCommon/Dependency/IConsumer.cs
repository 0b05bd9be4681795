namespace QuestNotesCommon.Dependency
{
    /// <summary>
    /// ConsumerContainer が [ConsumerType] の対象から生成する処理クラスのインターフェースです。
    /// </summary>
    public interface IConsumer
    {
        /// <summary>
        /// 処理の対象となるデータを設定します。
        /// </summary>
        /// <param name="data">対象データ</param>
        void SetData(object data);
    }
}

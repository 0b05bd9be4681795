namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// データ元のインターフェースを表す。
    /// </summary>
    public interface IEntity : ISerializedCloneable
    {
        /// <summary>
        /// Id
        /// </summary>
        string Id { get; set; }        
    }

    /// <summary>
    /// ローカルから作られたデータのインターフェースを表す。
    /// </summary>
    public interface ILocalable
    {
        /// <summary>
        /// ローカル元のID
        /// </summary>
        string LocalSourceId { get; set; }

        /// <summary>
        /// ローカルであるかどうかを判定する。
        /// </summary>
        /// <remarks>オフラインの際もローカルとして判断されます。</remarks>
        bool IsLocal { get; }
    }

    /// <summary>
    /// ローカルID用の拡張メソッド
    /// </summary>
    public static class LocalableEntityExnted
    {
        /// <summary>
        /// ローカルIDプレフィクス
        /// </summary>
        public const string IdPrefix = "local:";
    }
}

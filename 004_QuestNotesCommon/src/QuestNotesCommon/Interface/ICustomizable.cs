using QuestNotesCommon.Model;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// カスタマイズされたオブジェクトのインターフェース
    /// </summary>
    public interface ICustomizable : IDetailData, ISerializedCloneable
    {
        /// <summary>
        /// 実際のオブジェクト名を取得する。
        /// </summary>
        string ActualName { get; }

        /// <summary>
        /// カスタマイズ情報を取得または設定する。
        /// </summary>
        string Customize { get; set; }

        /// <summary>
        /// カスタマイズデータを取得する。
        /// </summary>
        CustomizeData CustomizeData { get; }

        /// <summary>
        /// カスタマイズデータを持っているかどうかを取得する。
        /// </summary>
        bool HasCustomizeData { get; }
    }
}

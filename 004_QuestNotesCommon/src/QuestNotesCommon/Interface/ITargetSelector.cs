using System.Collections.Generic;
using QuestNotesCommon.Target;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 固定対象を選択するインターフェースを表す。
    /// </summary>
    public interface ITargetSelector
    {
        /// <summary>
        /// 対象の一覧を取得または設定する。
        /// </summary>
        List<TargetBase> Targets { get; set; }

        /// <summary>
        /// 通常オブジェクトを含んでいるかどうかを取得または設定する。
        /// </summary>
        bool IsIncludedObject { get; set; }
    
        /// <summary>
        /// ノックダウンされたオブジェクトを含んでいるかどうかを取得または設定する。
        /// </summary>
        bool IsIncludedObjectKnockouted { get; set; }
    }
}

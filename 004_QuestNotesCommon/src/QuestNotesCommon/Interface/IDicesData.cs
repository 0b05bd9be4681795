using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// ダイス数値のインターフェースを表す。
    /// </summary>
    public interface IDicesData
    {
        /// <summary>
        /// 目標値を取得または設定する。
        /// </summary>
        [DataMember]
        int HitValue { get; set; }

        /// <summary>
        /// ヒットダイスを取得または設定する。
        /// </summary>
        [DataMember]
        List<int> HitDices { get; set; }

        /// <summary>
        /// ダイスを達成しているかどうかを判定する。
        /// </summary>
        /// <returns>達成していたら、true 達成していなければ、false</returns>
        bool IsCheck();
    }
}

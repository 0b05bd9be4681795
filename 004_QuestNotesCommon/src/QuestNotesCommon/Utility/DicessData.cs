/*
 * Holds a dice roll result that has no target number: the total and the individual faces. It is
 * marked for data-contract serialization and has a copy constructor that takes any IDicesData.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// 目標値を持たないダイスの結果を表します。
    /// </summary>
    [DataContract]
    public class DicessData : IDicesData
    {
        /// <summary>
        /// 達成値を取得または設定します。
        /// </summary>
        [DataMember]
        public int HitValue { get; set; }

        /// <summary>
        /// ダイスの目を取得または設定します。
        /// </summary>
        [DataMember]
        public List<int> HitDices { get; set; }

        /// <summary>
        /// DicessData のインスタンスを生成します。
        /// </summary>
        public DicessData()
        {
            this.HitDices = new List<int>();
        }

        /// <summary>
        /// ダイスの結果を写して DicessData のインスタンスを生成します。
        /// </summary>
        /// <param name="dicesData">写すダイスの結果</param>
        public DicessData(IDicesData dicesData)
        {
            this.HitValue = dicesData.HitValue;
            // Copies the faces into a new list, so later changes to either object's list don't
            // affect the other. A null source list becomes an empty list.
            this.HitDices = dicesData.HitDices != null ? dicesData.HitDices.ToList() : new List<int>();
        }

        /// <summary>
        /// 目標値との判定ではないため、常にfalseを返します。
        /// </summary>
        public bool IsCheck()
        {
            // Fixed at false because there is no target value to compare the total against.
            return false;
        }
    }
}

/*
 * Stores the recommended scenario IDs as one serialized string in Recommendation, and
 * RecommendScenarioIds converts that string to and from a sequence through SerializeUtility.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using QuestNotesCommon.Utility;


namespace QuestNotesCommon.Model.Entity
{
    public class Recommend : Interface.IEntity, Interface.ISerializedCloneable
    {
        /// <summary>
        /// データ識別ID
        /// </summary>
        [DataMember]
        public virtual string Id
        {
            get;
            set;
        }


        /// <summary>
        /// 公式推奨リスト
        /// </summary>
        [DataMember]
        public virtual string Recommendation
        {
            get;
            set;
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public IEnumerable<string> RecommendScenarioIds
        {
            get
            {
                // A null deserialization result becomes an empty sequence, so callers can
                // enumerate without a null check; to change the list, assign a whole new sequence.
                return SerializeUtility.DeserializeList<string>(this.Recommendation) ?? Enumerable.Empty<string>();
            }
            set
            {
                this.Recommendation = SerializeUtility.SerializeList(value);
            }
        }
    }
}

/*
 * Stores one character's per-round state as data-contract members, keeping the current action and
 * reaction as JSON text. ActionDataList and ReactionDataList parse that text with Newtonsoft.Json
 * on first read and cache the result. Both lists are excluded from data-contract and XML
 * serialization, so only the text is serialized.
 */
using Bridge;
using Newtonsoft.Json;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model
{
    [DataContract]
    [Reflectable]
    public class RoundData
    {
        private List<ActionData> _actionDataList;
        private List<ReactionData> _reactionDataList;


        [IgnoreDataMember]
        [XmlIgnore]
        public List<ActionData> ActionDataList
        {
            get
            {
                // A cached list is returned as is. Once a list has been parsed, later changes to
                // CurrentAction are not reflected.
                if (_actionDataList != null)
                {
                    return _actionDataList;
                }

                // Null or empty text returns null and caches nothing, so CurrentAction text
                // assigned later is still parsed on the next read.
                if (string.IsNullOrEmpty(CurrentAction))
                {
                    return null;
                }

                List<ActionData> tmp = JsonConvert.DeserializeObject<List<ActionData>>(CurrentAction);
                _actionDataList = tmp;

                return tmp;
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public List<ReactionData> ReactionDataList
        {
            get
            {
                if (_reactionDataList != null)
                {
                    return _reactionDataList;
                }

                if (string.IsNullOrEmpty(CurrentReacction))
                {
                    return null;
                }

                List<ReactionData> tmp = JsonConvert.DeserializeObject<List<ReactionData>>(CurrentReacction);
                _reactionDataList = tmp;

                return tmp;
            }
        }

        [DataMember]
        public string CharacterId {get;set;}
        [DataMember]
        public int AP { get; set; }
        [DataMember]
        public string CurrentAction { get; set; }
        [DataMember]
        public string CurrentReacction { get; set; }
        [DataMember]
        public int ActionCancelStep { get; set; }
        [DataMember]
        public int Initiative { get; set; }
        [DataMember]
        public Location Location { get; set; }

    }
}

/*
 * Stores a tag's id and text as data contract members, with a ScenarioTag list, excluded from
 * serialization, that links it to scenarios.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Entity {
    [DataContract(IsReference = true)]
    public class Tag : PhoneGapSharpCore.StructuralObjectBase, IEntity, ISerializedCloneable {
        /// <summary>
        /// Starts ScenarioTag as an empty list so it is not null after construction.
        /// </summary>
        public Tag() {
            ScenarioTag = new List<ScenarioTag>();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Text { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        virtual public List<ScenarioTag> ScenarioTag { get; set; }
    }
}

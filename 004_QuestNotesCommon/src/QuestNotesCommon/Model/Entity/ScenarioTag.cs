/*
 * Data-contract link row that ties a scenario to a tag through ScenarioId, TagId and the owning
 * UserId; only the Tag navigation is serialized, and Scenario.GetCategoryTag compares its Text
 * with category labels.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Entity
{
    [DataContract(IsReference = true)]
    public class ScenarioTag : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        // Scalars.

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string ScenarioId { get; set; }

        [DataMember]
        public string TagId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        // Navigations

        [XmlIgnore]
        [IgnoreDataMember]
        public virtual Scenario Scenario { get; set; }

        [DataMember]
        public virtual Tag Tag { get; set; }

    }
}

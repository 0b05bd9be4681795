/*
 * Holds one review of a scenario. All fields except the Scenario and User navigation properties
 * are data members. IsReference = true makes the data contract serializer keep object identity, so
 * an instance reached twice in a graph is written once. Rate and Good are plain integers with no
 * range checks here.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Interface;
using System;
using System.Runtime.Serialization;

using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;


namespace QuestNotesCommon.Model.Entity
{
    [DataContract(IsReference = true)]
    public class Review : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string ScenarioId { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public string Text { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public int Rate { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public int Good { get; set; }
        [IgnoreDataMember]
        public virtual Scenario Scenario { get; set; }
        [IgnoreDataMember]
        public virtual User User { get; set; }



    }
}

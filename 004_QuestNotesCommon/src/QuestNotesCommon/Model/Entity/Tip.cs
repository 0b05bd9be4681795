/*
 * Places a tip on a board using integer X and Y coordinates with delete and initializing flags;
 * the coordinates and flags are serialized, while Id, BoardId, Board and the combined Location
 * stay out of the data contract.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Board;
namespace QuestNotesCommon.Model.Entity {
    [DataContract(IsReference = true)]
    public class Tip : PhoneGapSharpCore.StructuralObjectBase, IEntity, ISerializedCloneable {
        [IgnoreDataMember]
        public string Id { get; set; }

        [DataMember]
        public int LocationY { get; set; }

        [DataMember]
        public int LocationX { get; set; }

        [DataMember]
        public bool IsDelete { get; set; }

        [DataMember]
        public bool IsInitializing { get; set; }

        [IgnoreDataMember]
        public string BoardId { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public Location Location {
            get { return new Location(this.LocationX, this.LocationY); }
            set {
                this.LocationX = value.X;
                this.LocationY = value.Y;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        virtual public Board Board { get; set; }
    }
}

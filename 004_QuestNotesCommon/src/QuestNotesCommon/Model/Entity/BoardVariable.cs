/*
 * Holds one board-scoped shared variable and serializes it by data contract, keeping object
 * reference identity. Only Id, Value, BoardId and Locker are data members. The board link,
 * declaration, derived id, timestamp and original value are left out of serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Model.Entity {
    [DataContract(IsReference = true)]
    public class BoardVariable : VariableBase, ISharedVariable {
        string ValueField;

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Value {
            get { return ValueField; }
            set {
                // Assigning an equal string raises neither the property-changed event nor
                // OnValueChanged.
                if (ValueField != value) {
                    ValueField = value;
                    RaisePropertyChanged(Capitalize.With("Value"));
                    OnValueChanged();
                }
            }
        }

        [DataMember]
        public string BoardId { get; set; }

        [DataMember]
        public string Locker { get; set; }

        [IgnoreDataMember]
        public virtual Board Board { get; set; }

        [IgnoreDataMember]
        [XmlIgnore]
        public VariableDeclare Declare { get; set; }

        [IgnoreDataMember]
        [XmlIgnore]
        public string PrivateId => Id.Remove(0, Id.LastIndexOf("@") + 1);

        [IgnoreDataMember]
        [XmlIgnore]
        public DateTime LastUpdate {
            get {
                return SerializeUtility.DeserializeJson<DateTime>(Locker);
            }
            set {
                Locker = SerializeUtility.SerializeJson(value);
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public string OriginalValue { get; set; }

        public BoardVariable() {
        }
    }
}

/*
 * Board object marked as a tip, given a fresh Guid id on creation and carrying its own IsDeleted
 * flag.
 */
using System;
using System.Runtime.Serialization;
namespace QuestNotesCommon.Model.Entity {
    [DataContract(IsReference = true)]
    public class TipObject : BoardObject {
        public TipObject() {
            this.Location = new Model.Board.Location();
            this.ObjectType = ObjectType.TipObject;
            this.Id = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Copies only the event ids and Color from the source; the id is new rather than the
        /// source's, and unlike the parameterless constructor this one does not assign Location.
        /// </summary>
        public TipObject(BoardObject boardObject) {
            this.ObjectType = ObjectType.TipObject;
            this.Id = Guid.NewGuid().ToString();
            this.EventId = boardObject.EventId;
            this.EnterEventId = boardObject.EnterEventId;
            this.RoundEventId = boardObject.RoundEventId;
            this.Color = boardObject.Color;
        }
        [DataMember]
        public bool IsDeleted { get; set; }
    }
}

/*
 * Serializable debug request naming a scenario id and the state to reset. The constructor turns on
 * resets for board variables, character variables, temporary data and status, and sets the
 * all-board reset to false. The party and global variable flags keep bool's default of false, so
 * those three resets are off unless a sender sets them.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    public class DebugMessage : MessageBase
    {

        public DebugMessage()
        {
            this.IsResetAllBoard = false;
            this.IsResetBoardVariable = true;
            this.IsResetCharacterVariable = true;
            this.IsResetTemporaryData = true;
            this.IsResetStatus = true;
        }

        [DataMember]
        [ValueLength(50)]
        public string ScenarioId
        {
            get;
            set;
        }

        [DataMember]
        public bool IsResetAllBoard
        {
            get;
            set;
        }

        [DataMember]
        public bool IsResetCharacterVariable
        {
            get;
            set;
        }

        [DataMember]
        public bool IsResetPartyVariable
        {
            get;
            set;
        }

        [DataMember]
        public bool IsResetBoardVariable
        {
            get;
            set;
        }

        [DataMember]
        public bool IsResetGlobalVariable
        {
            get;
            set;
        }

        [DataMember]
        public bool IsResetTemporaryData
        {
            get;
            set;
        }

        [DataMember]
        public bool IsResetStatus
        {
            get;
            set;
        }
    }
}

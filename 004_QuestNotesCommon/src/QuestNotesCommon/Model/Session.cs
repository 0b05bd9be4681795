/*
 * Pairs a scenario and a room with change notification. Start sends a session invite through the
 * shared client and then hides the user's character.
 */
using Newtonsoft.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Model
{
    public class Session : StructuralObjectBase
    {
        private Entity.Scenario ScenarioField;
        private Room RoomField;

        [DataMember]
        public string MasterName
        {
            // Built from the scenario's MasterId plus the @GM suffix, so Scenario must be set
            // before this is read. For example, MasterId abc gives abc@GM.
            get
            {
                return Scenario.MasterId +"@GM";
            }
            // Assigned values are discarded; the name always comes from Scenario.
            set
            {
            }
        }

        [DataMember]
        public Entity.Scenario Scenario
        {
            get { return ScenarioField; }
            set
            {
                if (ScenarioField != value)
                {
                    ScenarioField = value;
                    RaisePropertyChanged(Capitalize.With("Scenario"));
                }
            }
        }

        [DataMember]
        public Room Room
        {
            get { return RoomField; }
            set
            {
                if (RoomField != value)
                {
                    RoomField = value;
                    RaisePropertyChanged(Capitalize.With("Room"));
                }
            }
        }

        public void Start()
        {
            // Clears the player character's current scenario id, sends an InviteMessage of type
            // Session through the client held by UserDataManager, then hides the character.
            UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId = null;

            var message = new InviteMessage();
            message.InviteType = InviteType.Session;
            UserDataManager.QuestNotesClient.SendMessage(message, false);

            UserDataManager.Character.IsVisible = false;


        }
    }
}

/*
 * Data-only scenario notification with a ScenarioMessageType, an id and the Scenario itself.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// シナリオ通知
    /// </summary>
    public class ScenarioMessage : MessageBase
    {
        [DataMember]
        public ScenarioMessageType Type { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public Scenario Scenario { get; set; }
    }
}

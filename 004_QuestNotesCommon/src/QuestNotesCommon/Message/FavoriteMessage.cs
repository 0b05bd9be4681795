/*
 * Declares a favorite message holding a DataOperations value, Value and Name strings each tagged
 * ValueLength(500), and an IsBuy flag, all serialized as data members.
 */
using QuestNotesCommon.Attribute.Validation;
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Interface;
using Newtonsoft.Json;

namespace QuestNotesCommon.Message
{
    public class FavoriteMessage : MessageBase
    {
        [DataMember]
        public DataOperations Operation { get; set; }
        
        [DataMember]
        [ValueLength(500)]
        public String Value { get; set; }

        [DataMember]
        [ValueLength(500)]
        public String Name { get; set; }

        [DataMember]
        public bool IsBuy { get; set; }
    }
    
}

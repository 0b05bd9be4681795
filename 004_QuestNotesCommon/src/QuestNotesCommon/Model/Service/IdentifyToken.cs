/*
 * Carries the key and id that identify a user to the service. Only Key and Id take part in
 * data-contract serialization; Device is excluded and stays on the client.
 */
using QuestNotesCommon.Dependency;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Service
{
    [DataContract]
    public class IdentifyToken
    {
        [DataMember]
        public string Key
        {
            get;
            set;
        }

        [DataMember]
        public string Id
        {
            get;
            set;
        }

        [IgnoreDataMember]
        public Devices Device
        {
            get;
            set;
        }
    }
}

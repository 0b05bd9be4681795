/*
 * Records what an action targets: an optional board location and a list of character ids, which
 * the constructor starts empty.
 */
using System.Collections.Generic;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model
{
	public class TargetResult : ISerializedCloneable
	{
		public Location? TargetLocation { get; set; }
		public List<string> TargetCharacterIds { get; set; }

		public TargetResult()
		{
			TargetCharacterIds = new List<string>();
		}

        [System.Xml.Serialization.XmlIgnore]
        public bool HasTarget
        {
            // True when a character id is listed or a location is set; XmlIgnore keeps this
            // derived value out of XML output.
            get { return TargetCharacterIds.Count > 0 || TargetLocation.HasValue; }
        }
	}
}

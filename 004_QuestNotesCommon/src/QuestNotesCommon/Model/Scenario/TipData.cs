/*
 * Describes one board tip by its position and kind; the constructor gives each new tip its own
 * Location object and the Normal type.
 */
using Newtonsoft.Json;
using Bridge;
using System;
using System.Xml.Serialization;
using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Model.Scenario
{
    [Reflectable(Inherits = true)]
    public class TipData
    {
        public Location Location { get; set; }
        public BoardTipType Type { get; set; }

        public TipData()
        {
            Location = new Location();
            Type = BoardTipType.Normal;
        }
    }
}
